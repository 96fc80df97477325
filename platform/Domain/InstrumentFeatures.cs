namespace Brimerel.MIP.Platform.Domain
{
  using System;

  /// <summary>
  /// The measurement methods an instrument offers.
  /// </summary>
  [Flags]
  public enum MeasurementMethods
  {
    None = 0,
    Absorbance = 1,
    Fluorometry = 2,
    BottomReading = 4,
    DEFIA = 8,
    BottomReadingDEFIA = 16,
    FilterDEFIA = 32,
    FilterLuminescence = 64,
    MonochromatorBasedLuminescence = 128,
    RnDILMasteringEnvision = 256,
  }

  /// <summary>
  /// The optical technologies an instrument has.
  /// </summary>
  [Flags]
  public enum MeasurementTechnologyTypes
  {
    None = 0,
    PhotometricFilter = 1,
    PhotometricSpectrum = 2,
    FluorometricFilter = 4,
    MonitorMeasurements = 8,
    GeminiFilter = 16,
    HighPrecisionMeasurements = 32,
    TRFFilter = 64,
    MonitorTRFMeasurements = 128,
    TRFGeminiFilter = 256,
    TRFHighPrecisionMeasurements = 512,
    LuminometricFilter = 1024,
    LuminometricSpectrum = 2048,
    RnDILMasteringEnvision = 4096,
  }

  /// <summary>
  /// A filter installed in the instrument.
  /// </summary>
  public class Filter
  {
    public int Position { get; set; }

    public int Wavelength { get; set; }

    public int? Bandwidth { get; set; }
  }

  /// <summary>
  /// An excitation and emission filter pair installed in the instrument.
  /// </summary>
  public class FilterPair
  {
    public int ExcitationPosition { get; set; }

    public int ExcitationWavelength { get; set; }

    public int EmissionPosition { get; set; }

    public int EmissionWavelength { get; set; }

    public decimal ScalingFactorNormal { get; set; }

    public decimal ScalingFactorSmall { get; set; }
  }

  /// <summary>
  /// The dispenser tip positions the instrument reports; a default one is accepted where asked.
  /// </summary>
  public enum InstrumentTipPosition
  {
    left,
    middle,
    right,
    left_default,
    middle_default,
    right_default,
  }

  /// <summary>
  /// The tip positions of the Ascent's dispensers.
  /// </summary>
  public enum AscentDispenserTipPosition
  {
    undefined,
    left,
    middle,
    right,
  }
}
