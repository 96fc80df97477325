/*
 * Defines a photometric measurement step that scans a wavelength range given by an optional start,
 * end and step size. Extract and EntityDiff append these three values after the inherited ones,
 * and Diff accepts only this type or null. The constructor sets the step type and band-pass
 * technology; unlike the filter and multi-wavelength steps it holds no list, so a null counterpart
 * adds nothing here.
 */
namespace Brimerel.MIP.Reader.Domain
{
  using System;
  using System.Collections.Generic;
  using Brimerel.MIP.Platform.Domain;

  public class PhotometricSpectrumMeasurementStep : PhotometricMeasurementStep, IExtendedEntity<PhotometricSpectrumMeasurementStep>
  {
    #region IExtendedEntity implementation

    public override IList<IProperty> Extract()
    {
      IList<IProperty> ret = base.Extract();
      ret.Add(Property.Create("StartWavelength", StartWavelength));
      ret.Add(Property.Create("EndWavelength", EndWavelength));
      ret.Add(Property.Create("StepSize", StepSize));

      return ret;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is PhotometricSpectrumMeasurementStep))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(PhotometricSpectrumMeasurementStep).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as PhotometricSpectrumMeasurementStep);
    }

    public IList<IDiffProperty> EntityDiff(PhotometricSpectrumMeasurementStep other)
    {
      IList<IDiffProperty> ret = base.EntityDiff(other);
      if (other != null)
      {
        ret.Add(DiffProperty.Create("StartWavelength", StartWavelength, other.StartWavelength));
        ret.Add(DiffProperty.Create("EndWavelength", EndWavelength, other.EndWavelength));
        ret.Add(DiffProperty.Create("StepSize", StepSize, other.StepSize));
      }
      return ret;
    }

    #endregion
    public PhotometricSpectrumMeasurementStep()
    {
      Type = StepType.PhotometricSpectrumMeasurement;
      TechnologyType = FilterTechnologyTypes.BandPass;
    }
    /// <summary>
    /// All three are nullable and stay null until set, since the constructor leaves them untouched.
    /// </summary>
    public int? StartWavelength { get; set; }
    public int? EndWavelength { get; set; }
    public int? StepSize { get; set; }
  }
}
