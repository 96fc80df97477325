/*
 * Direction of a reaction; Undefined is zero and so the default.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public enum ReactionType
    {
        Undefined = 0,
        Increasing = 1,
        Decreasing = 2
    }
}
