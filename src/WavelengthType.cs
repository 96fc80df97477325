/*
 * Marks a wavelength as excitation or emission; Excitation is the default.
 */
namespace Brimerel.MIP.Reader.Domain
{
    public enum WavelengthType
    {
        Excitation = 0,
        Emission
    }
}
