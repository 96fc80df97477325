/*
 * Columns of a summary table, from plate and well through rule results to concentration, signal
 * and residual.
 */
namespace Brimerel.MIP.Reader.Domain.Summary
{
    public enum ColumnType
    {
        Plate = 0,
        Well,
        Group,
        Sample,
        Rule,
        PassedText,
        Concentration,
        AverageSignal,
        CV,
        FittedSignal,
        Residual,
    }
}
