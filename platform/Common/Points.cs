namespace Brimerel.MIP.Platform.Common
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;

  /// <summary>
  /// A well position: X is the column, Y the row.
  /// </summary>
  public struct Point2D
  {
    public Point2D(int x, int y)
    {
      X = x;
      Y = y;
    }

    public int X { get; }

    public int Y { get; }
  }

  /// <summary>
  /// A well position on a given plate.
  /// </summary>
  public struct PointGuid
  {
    public PointGuid(Guid plateId, int x, int y)
    {
      PlateId = plateId;
      X = x;
      Y = y;
    }

    public Guid PlateId { get; }

    public int X { get; }

    public int Y { get; }
  }

  public static class BoolArrayToHexMaskConverter
  {
    /// <summary>
    /// The points as a mask indexed [X, Y], as large as the points reach.
    /// </summary>
    public static bool[,] PointSequenceToBoolArray(IEnumerable<Point2D> points)
    {
      var list = points.ToList();
      var mask = new bool[list.Count == 0 ? 0 : list.Max(p => p.X) + 1, list.Count == 0 ? 0 : list.Max(p => p.Y) + 1];
      foreach (var p in list)
      {
        mask[p.X, p.Y] = true;
      }

      return mask;
    }
  }

  /// <summary>
  /// The order in which the instrument visits the selected wells of a mask indexed [X, Y].
  /// </summary>
  public static class Snake
  {
    public enum Movement
    {
      SimpleFirstDirection,
      AlternatingFirstDirection,
      SimpleSecondDirection,
      AlternatingSecondDirection,
      SimpleFirstDirectionVertical,
      AlternatingFirstDirectionVertical,
      SimpleSecondDirectionVertical,
      AlternatingSecondDirectionVertical,
    }

    /// <summary>
    /// Orders the selected points line by line: rows (top down) or, vertically, columns (left to right). The first
    /// direction runs left to right (top down), the second the other way; alternating movements turn back on each
    /// line that holds points. The offset is added to every coordinate.
    /// </summary>
    public static IEnumerable<Point2D> OrderByMovement(Movement movement, bool[,] array, int offset)
    {
      var vertical = movement >= Movement.SimpleFirstDirectionVertical;
      var alternating = movement.ToString().StartsWith("Alternating");
      var forward = movement.ToString().Contains("First");
      var lines = vertical ? array.GetLength(0) : array.GetLength(1);
      var length = vertical ? array.GetLength(1) : array.GetLength(0);
      var result = new List<Point2D>();
      for (var line = 0; line < lines; line++)
      {
        var points = Enumerable.Range(0, length)
          .Select(i => vertical ? new Point2D(line, i) : new Point2D(i, line))
          .Where(p => array[p.X, p.Y])
          .ToList();
        if (points.Count == 0)
        {
          continue;
        }

        if (!forward)
        {
          points.Reverse();
        }

        result.AddRange(points.Select(p => new Point2D(p.X + offset, p.Y + offset)));
        if (alternating)
        {
          forward = !forward;
        }
      }

      return result;
    }
  }

  /// <summary>
  /// Text pictures of well areas: one line a row, 'X' a selected well, '.' another.
  /// </summary>
  public static class DebugHelp
  {
    public static string FormatAreaToString(IEnumerable<Point2D> area)
    {
      var list = area.ToList();
      return list.Count == 0 ? string.Empty : VisualizeArea(list, (uint)list.Max(p => p.X) + 1, (uint)list.Max(p => p.Y) + 1);
    }

    public static string VisualizeArea(IEnumerable<Point2D> area, uint columns, uint rows)
    {
      var selected = new HashSet<Point2D>(area);
      var sb = new StringBuilder();
      for (var y = 0; y < rows; y++)
      {
        for (var x = 0; x < columns; x++)
        {
          sb.Append(selected.Contains(new Point2D(x, y)) ? 'X' : '.');
        }

        sb.AppendLine();
      }

      return sb.ToString();
    }

    public static string VisualizeArea(IEnumerable<PointGuid> wells, IEnumerable<Guid> plateIds, Dictionary<Guid, Tuple<uint, uint>> plateSizes)
    {
      var list = wells.ToList();
      var sb = new StringBuilder();
      var index = 0;
      foreach (var plateId in plateIds)
      {
        sb.AppendLine($"Plate {index++}");
        var area = list.Where(w => w.PlateId == plateId).Select(w => new Point2D(w.X, w.Y));
        sb.Append(VisualizeArea(area, plateSizes[plateId].Item1, plateSizes[plateId].Item2));
      }

      return sb.ToString();
    }
  }
}
