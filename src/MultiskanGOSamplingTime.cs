namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// The unit (and maximum value) of the sampling time.
    /// </summary>
    public enum MultiskanGOSamplingTime
    {
        /// <summary>
        /// Each step doubles the time: 10, 20, 40, 80 and 160 ms.
        /// </summary>
        SamplingTime10ms = 0,
        SamplingTime20ms,
        SamplingTime40ms,
        SamplingTime80ms,
        SamplingTime160ms,
    }
}
