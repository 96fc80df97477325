namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// This enum defines the time units for kinetic measurements
    /// </summary>
    public enum KineticRateUnit
    {
        /// <summary>
        /// Values are implicit from 0, so PerSecond is the default rate unit.
        /// </summary>
        PerSecond,
        PerMinute,
        PerHour
    }        
}
