/*
 * Declares the plate-out protocol step, which carries no data of its own: it inherits Extract
 * unchanged, its EntityDiff returns the base comparison as is, and its Diff only adds a type
 * check. The constructor tags new instances with the plate-out step type.
 */
namespace Brimerel.MIP.Reader.Domain
{
  using System;
  using System.Collections.Generic;
  using Brimerel.MIP.Platform.Domain;

  public class PlateOutStep : GeneralReaderProtocolStep, IExtendedEntity<PlateOutStep>
  {
    #region IExtendedEntity implementation

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is PlateOutStep))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(PlateOutStep).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as PlateOutStep);
    }

    public IList<IDiffProperty> EntityDiff(PlateOutStep other)
    {
      return base.EntityDiff(other);
    }

    #endregion

    public PlateOutStep()
    {
      Type = StepType.PlateOut;
    }
  }
}
