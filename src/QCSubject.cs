namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// The subject of the QC. This can be a single replicate, the customized average (DV) or all samples (maybe none left)
    /// </summary>
    public enum QCSubject
    {
        /// <summary>
        /// EachReplicate is 0, so an unset subject checks individual replicates.
        /// </summary>
        EachReplicate = 0,
        Average, // DV
        SD,
        CV,
        Difference,
        Order,
        Value,
        AllSamples,
        R2
    }
}
