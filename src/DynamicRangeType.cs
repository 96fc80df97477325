namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Defines the automatic or manual dynamic range settings
    /// </summary>
    public enum DynamicRangeType
    {
        /// <summary>
        /// Automatic is 0, so an uninitialised value means automatic range selection.
        /// </summary>
        Automatic = 0,
        Low,
        MediumLow,
        MediumHigh,
        High,
    }
}
