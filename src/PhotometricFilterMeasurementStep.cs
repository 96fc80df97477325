/*
 * Defines a photometric measurement step that reads through a list of filters. It extends the
 * inherited property and diff lists with one Filters entry, passed with a true argument like the
 * other list-valued entries. The constructor sets the step type, the band-pass technology type and
 * an empty filter list.
 */
namespace Brimerel.MIP.Reader.Domain
{
  using System;
  using System.Collections.Generic;
  using Brimerel.MIP.Platform.Domain;

  public class PhotometricFilterMeasurementStep : PhotometricMeasurementStep, IExtendedEntity<PhotometricFilterMeasurementStep>
  {
    #region IExtendedEntity implementation

    public override IList<IProperty> Extract()
    {
      var ret = base.Extract();
      ret.Add(Property.Create("Filters", Filters, true));

      return ret;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is PhotometricFilterMeasurementStep))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(PhotometricFilterMeasurementStep).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as PhotometricFilterMeasurementStep);
    }

    public IList<IDiffProperty> EntityDiff(PhotometricFilterMeasurementStep other)
    {
      IList<IDiffProperty> ret = base.EntityDiff(other);
      if (other != null)
      {
        ret.Add(DiffProperty.Create("Filters", Filters, other.Filters, true));
      }
      else
      {
        // With no counterpart the Filters entry is still added, paired with a null cast to the
        // list type so the call takes the same form as in the non-null branch.
        ret.Add(DiffProperty.Create("Filters", Filters, null as List<PhotometricFilter>, true));
      }
      return ret;
    }

    #endregion

    public PhotometricFilterMeasurementStep()
    {
      Type = StepType.PhotometricFilterMeasurement;
      TechnologyType = FilterTechnologyTypes.BandPass;
      Filters = new List<PhotometricFilter>();
    }

    public virtual List<PhotometricFilter> Filters { get; set; }
  }
}
