namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// The confidence level specifies the probability that a measured quantity lies within a specific interval
    ///
    /// Used to calculate the limits of the inner confidence bands <see cref="Curve.InnerConfBands"/>
    /// </summary>
    public enum ConfidenceLevel
    {
        /// <summary>
        /// There are no explicit values, so Percent90 is 0 and therefore the default level.
        /// </summary>
        Percent90,
        Percent95,
        Percent99,
    }
}
