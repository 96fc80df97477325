namespace Brimerel.MIP.Platform.Domain
{
  /// <summary>
  /// A value a result step yields for each well or sample.
  /// </summary>
  public enum ResultField
  {
    Value,
    Mean,
    SD,
    CV,
    Count,
    Concentration,
    ReplicateConcentration,
    SdSampleWithinReplicates,
  }

  /// <summary>
  /// The optical technology of a measurement's filters.
  /// </summary>
  public enum FilterTechnologyTypes
  {
    Non,
    UnSpecified,
    BandPass,
    Fluorometry,
    TimeResolvedFluorometry,
    Alpha,
  }

  /// <summary>
  /// The shape of the light beam of a measurement.
  /// </summary>
  public enum BeamType
  {
    Normal,
    Small,
    Round,
    Bar,
    FixedPath,
  }

  public enum DispensingSpeedSelection
  {
    Medium,
  }

  /// <summary>
  /// Where the dispenser tip stands over the well.
  /// </summary>
  public enum DispenserTipPosition
  {
    Center,
    left,
    middle,
    right,
  }
}
