/*
 * Describes a JSON catalogue for a spawn menu. Details.FromJson parses one text into a tree of
 * category objects, and their arrays hold Detail entries, each with a name, path and icon string.
 * Each JsonProperty name, mostly upper case, is the key looked up in the JSON. A missing key
 * leaves its property null, so callers must check before walking an array.
 */
using Newtonsoft.Json;

namespace StrandedMod.SpawnMenuHolder;

public class Buildings2
{
    [JsonProperty("BUILDINGS")]
    public Detail[] Building { get; set; }

    [JsonProperty("FOUNDATION")]
    public Detail[] Foundation { get; set; }

    [JsonProperty("FLOORS")]
    public Detail[] Floors { get; set; }

    [JsonProperty("WALLS")]
    public Detail[] Walls { get; set; }

    [JsonProperty("RAFT")]
    public Detail[] Raft { get; set; }

    [JsonProperty("FARMING")]
    public Detail[] Farming { get; set; }
}

public class Craftings
{
    [JsonProperty("CRAFTING")]
    public Detail[] Crafting { get; set; }
}

public class Detail
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("path")]
    public string Path { get; set; }

    [JsonProperty("icon")]
    public string Icon { get; set; }
}

public class Details
{
    [JsonProperty("BUILDINGS")]
    public Buildings2 Buildings { get; set; }

    [JsonProperty("PLACEABLES")]
    public Placeables Placeables { get; set; }

    [JsonProperty("CRAFTINGS")]
    public Craftings Craftings { get; set; }

    [JsonProperty("TOOLS")]
    public Tools Tools { get; set; }

    [JsonProperty("FOODS")]
    public Foods Foods { get; set; }

    [JsonProperty("MEDICALS")]
    public Medicals Medicals { get; set; }

    [JsonProperty("EXTRAS")]
    public Extras Extras { get; set; }

    [JsonProperty("FAVOURITES")]
    public Favourites Favourites { get; set; }

    /// <summary>
    /// Indented formatting only shapes written JSON, so it has no effect on this read; malformed
    /// JSON makes DeserializeObject throw, and the JSON literal null yields a null result.
    /// </summary>
    public static Details FromJson(string json) => JsonConvert.DeserializeObject<Details>(json, new JsonSerializerSettings { Formatting = Formatting.Indented });
}

public class Extras
{
    [JsonProperty("EXTRA")]
    public Detail[] Extra { get; set; }
}

public class Favourites
{
    /// <summary>
    /// Entries are typed object rather than Detail, so each holds whatever Json.NET builds for that
    /// JSON value, such as a JObject or a string.
    /// </summary>
    [JsonProperty("FAVOURITE")]
    public object[] Favourite { get; set; }
}

public class Foods
{
    [JsonProperty("FOOD")]
    public Detail[] Food { get; set; }
}

public class Medicals
{
    [JsonProperty("MEDICAL")]
    public Detail[] Medical { get; set; }
}

public class Placeables
{
    [JsonProperty("PLACEABLE")]
    public Detail[] Placeable { get; set; }
}

public class Tools
{
    [JsonProperty("TOOL")]
    public Detail[] Tool { get; set; }
}
