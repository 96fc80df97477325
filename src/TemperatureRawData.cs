/*
 * Holds one temperature reading with flags for below-range and over-range readings.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public class TemperatureRawData
    {
        public float Temperature { get; set; }
        public bool TemperatureBelowRange { get; set; }
        public bool TemperatureOverRange { get; set; }
    }
}
