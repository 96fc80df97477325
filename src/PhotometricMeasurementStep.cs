/*
 * Supplies the shared base for photometric measurement steps: a device number and two switches for
 * path length correction and transmittance. Its Extract and EntityDiff append these three values
 * after those of the measurement step base, and the concrete steps append their own after these,
 * so entries run from base to most derived.
 */
namespace Brimerel.MIP.Reader.Domain
{
  using System.Collections.Generic;
  using System;
  using Brimerel.MIP.Platform.Domain;

  public abstract class PhotometricMeasurementStep : MeasurementStep, IExtendedEntity<PhotometricMeasurementStep>
  {
    #region IExtendedEntity implementation

    public override IList<IProperty> Extract()
    {
      var ret = base.Extract();
      ret.Add(Property.Create("MeasurementDevice", MeasurementDevice));
      ret.Add(Property.Create("PathLenghtCorrection", PathLenghtCorrection));
      ret.Add(Property.Create("UseTransmittance", UseTransmittance));
      return ret;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is PhotometricMeasurementStep))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(PhotometricMeasurementStep).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as PhotometricMeasurementStep);
    }

    public IList<IDiffProperty> EntityDiff(PhotometricMeasurementStep other)
    {
      IList<IDiffProperty> ret = base.EntityDiff(other);
      if (other != null)
      {
        ret.Add(DiffProperty.Create("MeasurementDevice", MeasurementDevice, other.MeasurementDevice));
        ret.Add(DiffProperty.Create("PathLenghtCorrection", PathLenghtCorrection, other.PathLenghtCorrection));
        ret.Add(DiffProperty.Create("UseTransmittance", UseTransmittance, other.UseTransmittance));
      }
      return ret;
    }

    #endregion

    /// <summary>
    /// The constructor is protected, matching the abstract class, and sets no defaults; the
    /// concrete steps set Type and TechnologyType themselves.
    /// </summary>
    protected PhotometricMeasurementStep()
    {
    }

    public int MeasurementDevice { get; set; }
    public bool PathLenghtCorrection { get; set; }
    public bool UseTransmittance { get; set; }
  }
}
