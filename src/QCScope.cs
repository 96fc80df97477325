namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// The scope to match the subject of QC to samples.
    /// e.g. QC applies to only 1 specified sample, or to each sample in the assay (there can be a fall back sample)
    /// </summary>
    public enum QCScope
    {
        /// <summary>
        /// SingleSample is 0 and therefore the default scope.
        /// </summary>
        SingleSample = 0,
        EachSample,
    }
}
