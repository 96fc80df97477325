namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Defines <see cref="Curve.XScale"/> and <see cref="Curve.YScale"/>
    /// </summary>
    public enum ScaleType
    {
        /// <summary>
        /// Values are explicit from 0 to 2, and Linear is the default for either curve axis.
        /// </summary>
        Linear = 0,

        /// <summary>
        /// The logarithm (decadic).
        /// Is used to fit the curve but not to display it, therefore curves can still have negative <see cref="CurvePoint.Concentration"/>/<see cref="CurvePoint.Reading"/> 
        /// </summary>
        Logarithmic = 1,
        Reciprocal = 2,
    }
}
