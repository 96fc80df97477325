/*
 * Holds a single photometric wavelength as a comparable entity, named by its own value. Extract
 * exposes the wavelength, and EntityDiff pairs Id, Name and Wavelength against another instance or
 * returns an empty list for null.
 */
namespace Brimerel.MIP.Reader.Domain
{
  using System;
  using System.Collections.Generic;
  using Brimerel.MIP.Platform.Domain;

  public class PhotometricWavelength : Entity, IExtendedEntity<PhotometricWavelength>
  {
    #region IExtendedEntity implementation

    /// <summary>
    /// Name is computed from Wavelength, so a value of 405 gives the name "405", and the Name and
    /// Wavelength diff entries change together.
    /// </summary>
    public string Name => $"{Wavelength}";

    public IList<IProperty> Extract()
    {
      return new List<IProperty>
      {
        Property.Create<int>("Wavelength", Wavelength)
      };
    }

    public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is PhotometricWavelength))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(PhotometricWavelength).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as PhotometricWavelength);
    }

    public IList<IDiffProperty> EntityDiff(PhotometricWavelength other)
    {
      var list = new RejectNullList();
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
