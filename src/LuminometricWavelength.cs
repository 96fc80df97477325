/*
 * Describes a single luminometric wavelength as an entity that can list its properties and compare
 * itself with another instance. Extract exposes only Wavelength, while Diff checks the argument
 * type and then hands off to EntityDiff, which pairs the Id, Name and Wavelength values of both
 * sides.
 */
namespace Brimerel.MIP.Reader.Domain
{
  using System;
  using System.Collections.Generic;
  using Brimerel.MIP.Platform.Domain;

  public class LuminometricWavelength : Entity, IExtendedEntity<LuminometricWavelength>
  {
    #region IExtendedEntity implementation

    /// <summary>
    /// Name is a fixed string, so the Name diff entry compares equal values for any two instances.
    /// </summary>
    public string Name => "LuminometricWavelength";

    public IList<IProperty> Extract()
    {
      return new List<IProperty>
      {
        Property.Create<int>("Wavelength", Wavelength)
      };
    }

    public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is LuminometricWavelength))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(LuminometricWavelength).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as LuminometricWavelength);
    }

    public IList<IDiffProperty> EntityDiff(LuminometricWavelength other)
    {
      var list = new RejectNullList();
      // With a null argument no entries are added and the returned list is empty.
      if (other != null)
      {
        list.Add(DiffProperty.Create("Id", Id, other.Id));
        list.Add(DiffProperty.Create("Name", Name, other.Name));
        list.Add(DiffProperty.Create("Wavelength", Wavelength, other.Wavelength));
      }
      return list;
    }
    #endregion

    public int Wavelength { get; set; }
  }
}
