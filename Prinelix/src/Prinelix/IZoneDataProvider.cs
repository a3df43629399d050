namespace Prinelix
{
    using Prinelix.Serialization.Json;

    /// <summary>
    /// Provides an easy way of managing serialized zone data.
    /// </summary>
    public interface IZoneDataProvider
    {
        /// <summary>
        /// Returns the saved data for the given zone as a JObject.
        /// </summary>
        JObject GetZoneData(Zone zone);
    }
}
