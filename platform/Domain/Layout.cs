namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// A well position on a plate: X is the 0-based column, Y the 0-based row (A1 is 0,0).
  /// </summary>
  public class WellCoordinate
  {
    public WellCoordinate()
    {
    }

    public WellCoordinate(int x, int y)
    {
      X = x;
      Y = y;
    }

    public int X { get; set; }

    public int Y { get; set; }

    public override bool Equals(object obj)
    {
      return obj is WellCoordinate other && other.X == X && other.Y == Y;
    }

    public override int GetHashCode()
    {
      return HashCode.Combine(X, Y);
    }
  }

  /// <summary>
  /// A well of a given plate.
  /// </summary>
  public class WellLocation : Entity, IExtendedEntity<WellLocation>
  {
    public virtual Plate Plate { get; set; }

    public WellCoordinate Coordinate { get; set; }

    public IList<IProperty> Extract()
    {
      return new List<IProperty>
      {
        Property.Create("Plate", Plate, false),
        Property.Create("Coordinate", Coordinate)
      };
    }

    public IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is WellLocation))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(WellLocation).Name} required.",
          nameof(other));
      }

      var location = other as WellLocation;
      var list = new RejectNullList();
      if (location != null)
      {
        list.Add(DiffProperty.Create("Plate", Plate, location.Plate, false));
        list.Add(DiffProperty.Create("Coordinate", Coordinate, location.Coordinate));
      }

      return list;
    }
  }

  public class Plate : Entity
  {
    public string Name { get; set; }
  }

  public class Well : Entity
  {
  }

  public class Sample : Entity
  {
    public string Name { get; set; }
  }

  public class SampleGroup : Entity
  {
    public string Name { get; set; }
  }

  public class Replicate : Entity
  {
  }
}
