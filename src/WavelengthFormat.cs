namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Determines how the wavelength is selected (single, pair, multiple etc.)
    /// Used to configure <see cref="ASSAY_SETUP_V2"/> and to check instrument kinetic definition in
    /// <see cref="Operations.Acquisition.CanMeasureKinetic(Method, BaseDeviceModel)"/>
    /// </summary>
    public enum WavelengthFormat
    {
        /// <summary>
        /// NotSet is 0, so an unconfigured format stays distinguishable from NoWavelength (5).
        /// </summary>
        NotSet = 0,
        /// <summary>Only one filter wavelength can be used</summary>
        SingleWavelength = 1,
        /// <summary>Two filter wavelengths (numerator and denominator) can be used to calculate a ratio</summary>
        SinglePairWavelength = 2,
        /// <summary>Allows customers to select up to 8, which means they can do "Well1 has 405 then Well2 405 490" or "Well 1 405 405 490 Well2 405 490 490" etc. of single in order</summary>
        MultiSingleWavelength = 3,
        /// <summary>Allows a range of 1 to 8 double wavelength (e.g. Raf). So it would be "(Well 1 3 490) (Well 1 4-5 405)" "(well 1 6-7 490) (well 1 8 405)"</summary>
        MultiPairWavelength = 4,
        /// <summary>No filters at all</summary>
        NoWavelength = 5,
        /// <summary>
        /// Values are explicit, so members keep their numbers even if reordered, and a new format
        /// needs a fresh number after 9.
        /// </summary>
        SpectralAndFixedWavelength = 6,
        SingleSpectral = 7,
        DoubleSpectral = 8,      // not available yet in MGOS, but to make it EASY to add!!!!
        MixedWavelength = 9,     // allows at least one "spectral" AND one "fixed" wavelength (e.g. for Ouroboros)
    }
}
