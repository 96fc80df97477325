/*
 * Models a pause step in a reader protocol, holding an optional pause duration, three optional
 * flags about how the pause ends, and a message. Extract and EntityDiff each start from the base
 * class list and append these five values in the same order. Diff rejects a non-null argument of
 * another type before delegating to EntityDiff.
 */
namespace Brimerel.MIP.Reader.Domain
{
  using System;
  using System.Collections.Generic;
  using Brimerel.MIP.Platform.Domain;

  public class PauseStep : GeneralReaderProtocolStep, IExtendedEntity<PauseStep>
  {
    #region IExtendedEntity implementation

    public override IList<IProperty> Extract()
    {
      var ret = base.Extract();
      ret.Add(Property.Create("PauseTime", PauseTime));
      ret.Add(Property.Create("TimeExpired", TimeExpired));
      ret.Add(Property.Create("TimeExpiredOrUserAction", TimeExpiredOrUserAction));
      ret.Add(Property.Create("UserAction", UserAction));
      ret.Add(Property.Create("Message", Message));
      return ret;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is PauseStep))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(PauseStep).Name} required.",
          nameof(other));
      }

      // The as cast yields null for a null argument, so EntityDiff still runs the base comparison
      // but adds nothing of its own.
      return EntityDiff(other as PauseStep);
    }

    public IList<IDiffProperty> EntityDiff(PauseStep other)
    {
      IList<IDiffProperty> ret = base.EntityDiff(other);
      if (other != null)
      {
        ret.Add(DiffProperty.Create("PauseTime", PauseTime, other.PauseTime));
        ret.Add(DiffProperty.Create("TimeExpired", TimeExpired, other.TimeExpired));
        ret.Add(DiffProperty.Create("TimeExpiredOrUserAction", TimeExpiredOrUserAction, other.TimeExpiredOrUserAction));
        ret.Add(DiffProperty.Create("UserAction", UserAction, other.UserAction));
        ret.Add(DiffProperty.Create("Message", Message, other.Message));
      }
      return ret;
    }

    #endregion

    public PauseStep()
    {
      // The constructor fixes the step type, so a new instance is tagged as a pause without the
      // caller setting it.
      Type = StepType.Pause;
    }

    public TimeSpan? PauseTime { get; set; }
    public bool? TimeExpired { get; set; }
    public bool? TimeExpiredOrUserAction { get; set; }
    public bool? UserAction { get; set; }

    /// <summary>
    /// Used for the user action
    /// </summary>
    public string Message { get; set; }
  }
}
