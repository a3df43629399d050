using Prinelix.Serialization.Json;

namespace Prinelix
{
    // A caught fish: food that is alive until killed (speared, or stored by the rod as it is).
    public class Interactive_FISH : InteractiveObject_FOOD, IKillable
    {
        private bool _isAlive = true;

        public bool IsAlive => _isAlive;

        public override void Kill()
        {
            _isAlive = false;
            base.Kill();
        }

        public override JObject Save()
        {
            JObject data = base.Save();
            data.AddField("IsAlive", _isAlive);
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            JObject isAlive = data.GetField("IsAlive");
            if (isAlive)
            {
                _isAlive = isAlive.GetValue<bool>();
            }
        }
    }
}
