namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// What type of value the extensible "value" represents.
    /// </summary>
    public enum QCValueType
    {
        /// <summary>
        /// Value is 0 and therefore the default value type.
        /// </summary>
        Value = 0, // numerical value...
        Sample, // must be a sample, other values could be decimals? Should be enough like with sample.
        Formula
    }
}
