/*
 * Signature for handlers that receive the weather event concerned.
 */
namespace Prinelix
{
    public delegate void WeatherEventHandler(WeatherEvent weather);
}
