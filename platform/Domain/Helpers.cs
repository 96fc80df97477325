namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Well rectangle arithmetic: X is the column, Y the row.
  /// </summary>
  public static class Helpers
  {
    public static bool IsOutside(int x, int y, int width, int height)
    {
      return x < 0 || y < 0 || x >= width || y >= height;
    }

    public static bool IsOutside(WellCoordinate coordinate, int width, int height)
    {
      return IsOutside(coordinate.X, coordinate.Y, width, height);
    }

    public static bool IsOutside(WellCoordinate startPoint, WellCoordinate endPoint, int width, int height)
    {
      return IsOutside(startPoint, width, height) || IsOutside(endPoint, width, height);
    }

    public static void GetTopLeftBottomRight(WellCoordinate startPoint, WellCoordinate endPoint, out WellCoordinate topLeft, out WellCoordinate bottomRight)
    {
      topLeft = new WellCoordinate(Math.Min(startPoint.X, endPoint.X), Math.Min(startPoint.Y, endPoint.Y));
      bottomRight = new WellCoordinate(Math.Max(startPoint.X, endPoint.X), Math.Max(startPoint.Y, endPoint.Y));
    }

    /// <summary>
    /// Moves the coordinates so that their top left corner lands on the target.
    /// </summary>
    public static IEnumerable<WellCoordinate> Move(IEnumerable<WellCoordinate> coordinates, WellCoordinate target)
    {
      var list = coordinates.ToList();
      if (list.Count == 0)
      {
        return list;
      }

      var dx = target.X - list.Min(c => c.X);
      var dy = target.Y - list.Min(c => c.Y);
      return list.Select(c => new WellCoordinate(c.X + dx, c.Y + dy)).ToList();
    }
  }
}
