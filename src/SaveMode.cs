/*
 * Save choices: append, overwrite or a unique name; Append is the default.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public enum SaveMode
    {
        Append = 0,
        Overwrite,
        UniqueName
    }
}
