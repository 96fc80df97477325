namespace Brimerel.MIP.Platform.Domain
{
  using System.Collections.Generic;

  public enum PlateTemplateType
  {
    Plate,
    Cuvette,
    Microdrop,
  }

  /// <summary>
  /// The geometry of a plate type and the instruments that may read it. Lengths are in millimetres.
  /// </summary>
  public class PlateTemplate : Entity
  {
    public PlateTemplate()
    {
      InstrumentTypes = new List<InstrumentType>();
    }

    public string Name { get; set; }

    public PlateTemplateType Type { get; set; }

    public int WellCountX { get; set; }

    public int WellCountY { get; set; }

    public int WellCount => WellCountX * WellCountY;

    public decimal WellA1PositionX { get; set; }

    public decimal WellA1PositionY { get; set; }

    public decimal WellSpacing { get; set; }

    public decimal WellBottomDiameter { get; set; }

    public decimal WellTopDiameter { get; set; }

    public decimal WellDepth { get; set; }

    public decimal PhysicalSizeZ { get; set; }

    /// <summary>
    /// The volume a well holds, in the unit of the dispense steps' volumes.
    /// </summary>
    public decimal WellVolume { get; set; }

    public int WellDiameterPointCount { get; set; }

    public int WellDiameterNormalBeamPointCount { get; set; }

    public int WellDiameterSmallBeamPointCount { get; set; }

    public bool? IsFluoroSpotEquivalentMeasurementEnabled { get; set; }

    public int? WellDiameterFluoroSpotFluoroskanNormalBeamPointCount { get; set; }

    public int? WellDiameterFluoroSpotFluoroskanSmallBeamPointCount { get; set; }

    public int? WellDiameterFluoroSpotLux5nmPointCount { get; set; }

    public int? WellDiameterFluoroSpotLux12nmPointCount { get; set; }

    /// <summary>
    /// Delay after a plate movement before reading, in milliseconds.
    /// </summary>
    public uint SettleDelay { get; set; }

    public virtual List<InstrumentType> InstrumentTypes { get; set; }

    public int GetWellCount()
    {
      return WellCount;
    }

    public uint GetSettleDelay()
    {
      return SettleDelay;
    }

    public bool IsDifferentSize(PlateTemplate other)
    {
      return other == null || WellCountX != other.WellCountX || WellCountY != other.WellCountY;
    }
  }

  public class InstrumentType : Entity
  {
    public int ProductId { get; set; }
  }
}
