/*
 * Unit of a result; NotSet, the zero default, is distinct from NoUnit.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public enum ResultUnit
    {
        NotSet = 0,
        NoUnit,
        Abs,
        OD,
        Percent,
        RLU,
        RFU,
        Alpha
    }
}
