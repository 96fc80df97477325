namespace Brimerel.MIP.Platform.Common
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public static class CommonHelpers
  {
    /// <summary>
    /// The well's name: the row's letters (A..Z, then AA, AB, ...) and the 1-based column, as "A1" or "H12".
    /// </summary>
    public static string GetWellAddress(int row, int numberOfRows, int column)
    {
      var letters = string.Empty;
      for (var r = row; r >= 0; r = (r / 26) - 1)
      {
        letters = (char)('A' + (r % 26)) + letters;
      }

      return letters + (column + 1);
    }

    /// <summary>
    /// Millimetres to instrument units (1/100 mm), rounded.
    /// </summary>
    public static uint ConvertMmToInstrumentUnits(decimal mm)
    {
      return (uint)Math.Round(mm * 100, MidpointRounding.AwayFromZero);
    }
  
    public static int ToCentiSeconds(TimeSpan? span, int millisecondsPerUnit)
    {
      return span.HasValue ? (int)(span.Value.TotalMilliseconds / millisecondsPerUnit) : 0;
    }

    public static TimeSpan? FromCentiSeconds(int centiseconds)
    {
      return TimeSpan.FromMilliseconds(centiseconds * 10);
    }

    /// <summary>
    /// A square grid of points across a well, those inside the well's circle selected.
    /// </summary>
    public static bool[,] CreateAllPointsInsideWellSelected(int wellDiameterPointCount)
    {
      var grid = new bool[wellDiameterPointCount, wellDiameterPointCount];
      for (var x = 0; x < wellDiameterPointCount; x++)
      {
        for (var y = 0; y < wellDiameterPointCount; y++)
        {
          grid[x, y] = IsInsideEllipse(x, y, wellDiameterPointCount, wellDiameterPointCount);
        }
      }

      return grid;
    }

    /// <summary>
    /// A square grid of points across a well, its centre point selected.
    /// </summary>
    public static bool[,] CreateInsideWellOrigoSelected(int wellDiameterPointCount)
    {
      var grid = new bool[wellDiameterPointCount, wellDiameterPointCount];
      grid[wellDiameterPointCount / 2, wellDiameterPointCount / 2] = true;
      return grid;
    }

    /// <summary>
    /// Whether a point of the grid lies outside the ellipse the grid encloses.
    /// </summary>
    public static bool IsPointOutsideEllipse(IEnumerable<Point2D> points, int xDimension, int yDimension)
    {
      return points.Any(p => !IsInsideEllipse(p.X, p.Y, xDimension, yDimension));
    }

    private static bool IsInsideEllipse(int x, int y, int xDimension, int yDimension)
    {
      var dx = ((x + 0.5) / xDimension) - 0.5;
      var dy = ((y + 0.5) / yDimension) - 0.5;
      return (dx * dx) + (dy * dy) <= 0.25;
    }

    /// <summary>
    /// Instrument units (1/100 mm) to millimetres.
    /// </summary>
    public static decimal ConvertInstrumentUnitsToMm(this uint value)
    {
      return value / 100m;
    }

    /// <summary>
    /// A point's grid index (column, row) on a well's square point grid to its position from the well's centre, in
    /// points (half points for an even count); y grows with the row. False where the index lies outside the grid.
    /// </summary>
    public static bool TransformCoordinates(uint wellDiameterPointCount, uint column, uint row, out double x, out double y)
    {
      x = 0;
      y = 0;
      if (column >= wellDiameterPointCount || row >= wellDiameterPointCount)
      {
        return false;
      }

      var centre = (wellDiameterPointCount - 1) / 2.0;
      x = column - centre;
      y = row - centre;
      return true;
    }

    /// <summary>
    /// A position from the well's centre, in whole points (y growing downwards), to its grid index, counted from the
    /// top left or, with origoBottomLeft, from the bottom left. False where no grid point lies there.
    /// </summary>
    public static bool TransformCoordinates(uint wellDiameterPointCount, int x, int y, out uint column, out uint row, bool origoBottomLeft = false)
    {
      column = 0;
      row = 0;
      var centre = (wellDiameterPointCount - 1) / 2.0;
      var gridX = x + centre;
      var gridY = origoBottomLeft ? centre - y : y + centre;
      if (!IsGridIndex(gridX, wellDiameterPointCount) || !IsGridIndex(gridY, wellDiameterPointCount))
      {
        return false;
      }

      column = (uint)gridX;
      row = (uint)gridY;
      return true;
    }

    private static bool IsGridIndex(double value, uint count)
    {
      return value >= 0 && value < count && value == Math.Floor(value);
    }
  }
}
