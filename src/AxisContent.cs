namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Values are implicit (0, 1, 2), so inserting a member renumbers every later one.
    /// </summary>
    public enum AxisContent
    {
        Sample = 0,
        Reading, // old name of former first element in AxisContenty for unknown reason: MeasurementValue = 1, which was not used and should be removed
        Time,
    }
}
