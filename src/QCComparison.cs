namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// QC Comparison criteria, This defines the way in which source and "available" data are compared.
    /// In m-scan, most values are to be compared by a DateTime. This is quite uncommon (or impossible) with
    /// MGOS, so we can't extend, but need to define a new enum - if not, we would need to map similar meanings from
    /// one enum to the other.
    /// </summary>
    public enum QCComparison
    {
        /// <summary>
        /// Between is 0, so an unset comparison is the exclusive range.
        /// </summary>
        Between = 0, // Excludes the start and end value
        BetweenInclusive, // Includes the start and end value
        GreaterThan, // "not smaller", similar to between: allways needs a value, but you need to decide, if you want to compare, e.g. to zero)
        GreaterThanOrEqual, // It it "right" to assume a lower limit of zero (or minimum value) in this case?
        /// <summary>
        /// LessThan and LessThanOrEqual mirror the GreaterThan pair, and the OrEqual variants
        /// include the limit itself.
        /// </summary>
        LessThan,
        LessThanOrEqual,
        Within, // Only possible for time and time span (and not supported in MGOS presumably...)
        WithinInclusive,
    }
}
