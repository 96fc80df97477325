/*
 * Represents one photometric filter by its position and wavelength, with a settable name. Extract
 * reports position and wavelength only, and EntityDiff compares Id, Name, position and wavelength
 * against another filter, returning an empty list when the other is null.
 */
namespace Brimerel.MIP.Reader.Domain
{
  using System;
  using System.Collections.Generic;
  using Brimerel.MIP.Platform.Domain;

  public class PhotometricFilter : Entity, IExtendedEntity<PhotometricFilter>
  {
    #region IExtendedEntity implementation

    /// <summary>
    /// Name is left out here although EntityDiff includes it.
    /// </summary>
    public IList<IProperty> Extract()
    {
      return new List<IProperty>
      {
        Property.Create<int>("FilterPosition", FilterPosition),
        Property.Create<int>("Wavelength", Wavelength)
      };
    }

    public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is PhotometricFilter))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(PhotometricFilter).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as PhotometricFilter);
    }

    public IList<IDiffProperty> EntityDiff(PhotometricFilter other)
    {
      // RejectNullList is the same container the wavelength entities use for their diffs.
      var list = new RejectNullList();
      if (other != null)
      {
        list.Add(DiffProperty.Create("Id", Id, other.Id));
        list.Add(DiffProperty.Create("Name", Name, other.Name));
        list.Add(DiffProperty.Create("FilterPosition", FilterPosition, other.FilterPosition));
        list.Add(DiffProperty.Create("Wavelength", Wavelength, other.Wavelength));
      }
      return list;
    }
    #endregion

    public int FilterPosition { get; set; }
    public int Wavelength { get; set; }
    public string Name { get; set; }
  }
}
