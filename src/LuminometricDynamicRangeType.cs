namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// This enum contains possible luminometric dynamic range settings 
    /// </summary>
    public enum LuminometricDynamicRangeType
    {
        /// <summary>
        /// This has three manual levels, unlike the four in DynamicRangeType.
        /// </summary>
        Automatic = 0,
        Low,
        Medium,
        High
    }
}
