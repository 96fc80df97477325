/*
 * Declares the plate-in protocol step, which adds no properties: Extract is inherited, EntityDiff
 * returns the base comparison unchanged, and Diff only adds a type check. The constructor tags new
 * instances with the plate-in step type.
 */
namespace Brimerel.MIP.Reader.Domain
{
  using System.Collections.Generic;
  using System;
  using Brimerel.MIP.Platform.Domain;

  public class PlateInStep : GeneralReaderProtocolStep, IExtendedEntity<PlateInStep>
  {
    #region IExtendedEntity implementation

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is PlateInStep))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(PlateInStep).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as PlateInStep);
    }

    public IList<IDiffProperty> EntityDiff(PlateInStep other)
    {
      return base.EntityDiff(other);
    }

    #endregion
    public PlateInStep()
    {
      Type = StepType.PlateIn;
    }
  }
}
