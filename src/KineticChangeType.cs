namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Defines the kinetic reading qc type
    /// </summary>
    public enum KineticChangeType
    {
        /// <summary>
        /// Absolute is 0 and therefore the default kinetic QC change type.
        /// </summary>
        Absolute = 0,
        Relative
    }
}
