/*
 * Shaking modes; Continuous is zero and so the default value.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public enum ShakeType
    {
        Continuous = 0,
        Interval,
        Background,
    }
}
