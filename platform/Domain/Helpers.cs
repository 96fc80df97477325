/*
 * Checks well rectangles against plate bounds, puts two corners into top-left and bottom-right
 * order, and shifts sets of coordinates. ReplaceGuids walks an entity graph by reflection and
 * gives each reachable entity a fresh id.
 */
namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Collections;
  using System.Linq;

  /// <summary>
  /// Well rectangle arithmetic: X is the column, Y the row.
  /// </summary>
  public static class Helpers
  {
    public static bool IsOutside(int x, int y, int width, int height)
    {
      // Bounds are exclusive: on a 12 by 8 plate x = 11 is inside and x = 12 is outside.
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

    /// <summary>
    /// Accepts any two opposite corners: (3,1) and (0,4) give top left (0,1) and bottom right
    /// (3,4).
    /// </summary>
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

      // The shift is taken from the smallest X and the smallest Y separately. For example, (2,3)
      // and (4,5) moved to (0,0) give dx = -2 and dy = -3, hence (0,0) and (2,2). Results are not
      // checked against any plate size.
      var dx = target.X - list.Min(c => c.X);
      var dy = target.Y - list.Min(c => c.Y);
      return list.Select(c => new WellCoordinate(c.X + dx, c.Y + dy)).ToList();
    }
  
    /// <summary>
    /// Gives every entity reachable from the root a new id; a shared entity gets one.
    /// </summary>
    public static void ReplaceGuids(Entity root)
    {
      // Visits are keyed by reference, not by Id, so changing ids during the walk does not matter,
      // and cycles such as a sample and its specific blank end.
      var visited = new HashSet<object>(ReferenceEqualityComparer.Instance);
      var pending = new Stack<Entity>();
      pending.Push(root);
      while (pending.Count > 0)
      {
        var entity = pending.Pop();
        // A null root or a null property value is skipped.
        if (entity == null || !visited.Add(entity))
        {
          continue;
        }

        entity.Id = Guid.NewGuid();
        // Only public properties that can be both read and written, and that take no index, are
        // followed. Get-only members such as ReaderReplicate.Sample are not walked.
        foreach (var property in entity.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
        {
          var value = property.GetValue(entity);
          if (value is Entity child)
          {
            pending.Push(child);
          }
          else if (value is IEnumerable items && !(value is string))
          {
            // Only Entity elements of a collection are pushed; nested collections and dictionary
            // entries are not searched.
            foreach (var item in items.OfType<Entity>())
            {
              pending.Push(item);
            }
          }
        }
      }
    }
  }
}
