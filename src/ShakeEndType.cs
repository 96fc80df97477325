/*
 * Two-state shake end setting; On is zero and so the default.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public enum ShakeEndType
    {
        On = 0,
        Off,
    }
}
