/*
 * Three shaking force levels; Low is zero and so the default.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public enum ShakingForce
    {
        Low = 0,
        Medium,
        High,
    }
}
