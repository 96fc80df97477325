using System;

namespace Brimerel.MIP.Reader.Domain
{
    [Flags]
    public enum ResultDataType
    {
        /// <summary>
        /// None is 0x1, not zero, so it is a flag of its own and the default value 0 matches no
        /// member.
        /// </summary>
        None = 0x1,
        Aggregate = 0x2,
        Calculated = 0x4,
        Filtered = 0x8,
        Raw = 0x10,
        Ratio = 0x20,
        MixedWavelength = 0x40,
        NonUniform = 0x80,
        Blanked = 0x100,
        DilutionCorrected = 0x200,
        Rate = 0x400,
        Time = 0x800, //Used for m.e.a.n. this would mean RFU over time... More likely for MGO with time-scan
        Merged = 0x1000,
    }
}
