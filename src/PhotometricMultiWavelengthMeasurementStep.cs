/*
 * Defines a photometric measurement step that reads at a list of discrete wavelengths. It adds a
 * Wavelengths entry to the inherited Extract and EntityDiff results and sets the step type,
 * band-pass technology and an empty list on construction.
 */
namespace Brimerel.MIP.Reader.Domain
{
  using System;
  using System.Collections.Generic;
  using Brimerel.MIP.Platform.Domain;

  public class PhotometricMultiWavelengthMeasurementStep : PhotometricMeasurementStep, IExtendedEntity<PhotometricMultiWavelengthMeasurementStep>
  {
    #region IExtendedEntity implementation

    public override IList<IProperty> Extract()
    {
      var ret = base.Extract();
      ret.Add(Property.Create("Wavelengths", Wavelengths, true));

      return ret;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is PhotometricMultiWavelengthMeasurementStep))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(PhotometricMultiWavelengthMeasurementStep).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as PhotometricMultiWavelengthMeasurementStep);
    }

    public IList<IDiffProperty> EntityDiff(PhotometricMultiWavelengthMeasurementStep other)
    {
      IList<IDiffProperty> ret = base.EntityDiff(other);
      if (other != null)
      {
        // Items of this list are PhotometricWavelength entities, whose Name is the wavelength
        // number as text, for example 450 gives "450".
        ret.Add(DiffProperty.Create("Wavelengths", Wavelengths, other.Wavelengths, true));
      }
      else
      {
        // Without a counterpart the list is still reported, paired with a null typed as a list of
        // PhotometricWavelength.
        ret.Add(DiffProperty.Create("Wavelengths", Wavelengths, null as List<PhotometricWavelength>, true));
      }
      return ret;
    }

    #endregion
    public PhotometricMultiWavelengthMeasurementStep()
    {
      Type = StepType.PhotometricMultiWavelengthMeasurement;
      TechnologyType = FilterTechnologyTypes.BandPass;
      Wavelengths = new List<PhotometricWavelength>();
    }

    public virtual List<PhotometricWavelength> Wavelengths { get; set; }
  }
}
