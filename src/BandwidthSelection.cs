namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// This is about the method's instrument bandwidth selection
    /// </summary>
    public enum BandwidthSelection
    {
        /// <summary>
        /// Normal is 0, so an unset BandwidthSelection reads as Normal.
        /// </summary>
        Normal = 0,
        Narrow = 1,
    }
}
