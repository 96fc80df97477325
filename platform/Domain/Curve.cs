/*
 * Defines a saved standard curve and its points. Through Extract and Diff, it takes part in the
 * audit trail by its Id, name, description and creation date.
 */
namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// A saved standard curve that a standard curve step can use instead of its own standards.
  /// </summary>
  public class Curve : Entity, IExtendedEntity<Curve>
  {
    public Curve()
    {
      // A new curve starts with an empty point list, so points can be added without a null check.
      CurvePoints = new List<CurvePoint>();
    }

    public string Name { get; set; }

    public string Description { get; set; }

    public DateTime CreationDate { get; set; }

    public CurveType CurveType { get; set; }

    public List<CurvePoint> CurvePoints { get; set; }

    /// <summary>
    /// CurveType and CurvePoints are not listed here or in Diff, so a change to the points shows in
    /// neither.
    /// </summary>
    public IList<IProperty> Extract()
    {
      return new List<IProperty>
      {
        Property.Create("Name", Name),
        Property.Create("Description", Description),
        Property.Create("CreationDate", CreationDate)
      };
    }

    public IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      // A null other passes this check and yields an empty list; any other type than Curve throws.
      if (other != null && !(other is Curve))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(Curve).Name} required.",
          nameof(other));
      }

      var curve = other as Curve;
      var list = new RejectNullList();
      if (curve != null)
      {
        list.Add(DiffProperty.Create("Id", Id, curve.Id));
        list.Add(DiffProperty.Create("Name", Name, curve.Name));
        list.Add(DiffProperty.Create("Description", Description, curve.Description));
        list.Add(DiffProperty.Create("CreationDate", CreationDate, curve.CreationDate));
      }

      return list;
    }
  }

  public enum CurveType
  {
    StandardCurve,
  }

  /// <summary>
  /// A standard of a saved curve: concentration and response.
  /// </summary>
  public class CurvePoint : Entity
  {
    /// <summary>
    /// X holds the concentration and Y the response, as the class summary states.
    /// </summary>
    public double X { get; set; }

    public double Y { get; set; }
  }
}
