/*
 * Three shake speed levels; Low is zero and so the default.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public enum ShakeSpeed
    {
        Low = 0,
        Medium,
        High,
    }
}
