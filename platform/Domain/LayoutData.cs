namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Brimerel.MIP.Platform.Common;

  /// <summary>
  /// The area to measure on each plate of a layout, plate by plate.
  /// </summary>
  public abstract class LayoutData
  {
    private List<Guid> _plateIds = new List<Guid>();

    public abstract List<Point2D> CurrentArea { get; set; }

    public Guid CurrentPlateId { get; private set; }

    public abstract bool InitializeLayoutData(PlateLayout plateLayout);

    /// <summary>
    /// The plates in the order they are measured.
    /// </summary>
    public IEnumerable<Guid> GetQueuedPlates()
    {
      return _plateIds.ToList();
    }

    /// <summary>
    /// Queues the plates and makes the first one current.
    /// </summary>
    protected void InitializePlateIds(List<Guid> plateIds)
    {
      _plateIds = plateIds.ToList();
      CurrentPlateId = _plateIds.FirstOrDefault();
      UpdateAfterPlateChange();
    }

    protected abstract void UpdateAfterPlateChange();
  }

  /// <summary>
  /// The geometry of a plate in instrument units (1/100 mm).
  /// </summary>
  public class PlateDimensions
  {
    public PlateDimensions(PlateTemplateType type, uint columns, uint rows, uint wellA1X, uint wellA1Y, uint lastWellX, uint firstWellLastRowY,
      uint fluoroSpotPointDiameter, uint fluoroSpotPointDiameterLux12, uint wellDiameterPointCount, uint wellBottomDiameter,
      uint plateHeight, uint wellDepth, uint settleDelay)
    {
      Type = type;
      Columns = columns;
      Rows = rows;
      WellA1X = wellA1X;
      WellA1Y = wellA1Y;
      LastWellX = lastWellX;
      FirstWellLastRowY = firstWellLastRowY;
      FluoroSpotPointDiameter = fluoroSpotPointDiameter;
      FluoroSpotPointDiameterLux12 = fluoroSpotPointDiameterLux12;
      WellDiameterPointCount = wellDiameterPointCount;
      WellBottomDiameter = wellBottomDiameter;
      PlateHeight = plateHeight;
      WellDepth = wellDepth;
      SettleDelay = settleDelay;
    }

    public PlateTemplateType Type { get; }

    public uint Columns { get; }

    public uint Rows { get; }

    public uint WellA1X { get; }

    public uint WellA1Y { get; }

    public uint LastWellX { get; }

    public uint FirstWellLastRowY { get; }

    public uint FluoroSpotPointDiameter { get; }

    public uint FluoroSpotPointDiameterLux12 { get; }

    public uint WellDiameterPointCount { get; }

    public uint WellBottomDiameter { get; }

    public uint PlateHeight { get; }

    public uint WellDepth { get; }

    public uint SettleDelay { get; }
  }

  public static class DebugHelpers
  {
    /// <summary>
    /// The wells of a plate indexed [X, Y].
    /// </summary>
    public static Well[,] WellsToArray(IEnumerable<Well> wells, int columns, int rows)
    {
      var array = new Well[columns, rows];
      foreach (var well in wells)
      {
        array[well.WellLocationX, well.WellLocationY] = well;
      }

      return array;
    }
  }
}
