// Engine stand-in (UnityEngine): JSON form of the math structs for the plain asset format and any
// Newtonsoft use: written as number arrays; read from arrays ([x,y,z], [r,g,b,a], a quaternion as
// 3 Euler degrees or x,y,z,w) or from objects with the field names.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    [JsonConverter(typeof(MathJsonConverter))] public partial struct Vector2 { }
    [JsonConverter(typeof(MathJsonConverter))] public partial struct Vector3 { }
    [JsonConverter(typeof(MathJsonConverter))] public partial struct Quaternion { }
    [JsonConverter(typeof(MathJsonConverter))] public partial struct Color { }

    /// <summary>
    /// Unity's own math structs carry no Newtonsoft converter; this class and the attributes above
    /// exist only in this stub.
    /// </summary>
    internal sealed class MathJsonConverter : JsonConverter
    {
        static readonly string[] Xyzw = { "x", "y", "z", "w" }, Rgba = { "r", "g", "b", "a" };

        public override bool CanConvert(Type t) => t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Quaternion) || t == typeof(Color);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            float[] f = value switch
            {
                Vector2 v => new[] { v.x, v.y },
                Vector3 v => new[] { v.x, v.y, v.z },
                Quaternion q => new[] { q.x, q.y, q.z, q.w },
                Color c => new[] { c.r, c.g, c.b, c.a },
                _ => new float[0]
            };
            writer.WriteStartArray();
            foreach (float x in f) writer.WriteValue(x);
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
        {
            JToken tok = JToken.Load(reader);
            if (tok.Type == JTokenType.Null) return Activator.CreateInstance(t);
            bool color = t == typeof(Color);
            float[] f = { 0f, 0f, 0f, color ? 1f : 0f };
            int n = 0;
            if (tok is JArray a)
                for (n = 0; n < a.Count && n < 4; n++) f[n] = a[n].Value<float>();
            else
                for (int i = 0; i < 4; i++)
                    if (tok[(color ? Rgba : Xyzw)[i]] is JToken v) { f[i] = v.Value<float>(); n = i + 1; }
            if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
            if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
            if (color) return new Color(f[0], f[1], f[2], f[3]);
            return n == 3 ? Quaternion.Euler(f[0], f[1], f[2]) : new Quaternion(f[0], f[1], f[2], f[3]);
        }
    }
}
