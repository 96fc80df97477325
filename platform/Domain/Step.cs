/*
 * Lets each kind of step list its own settings and compare itself with another step of its kind.
 * Extract and EntityDiff build up level by level: each subclass calls the base version first and
 * then appends its own fields, so the Step properties always come first in the list. Diff is the
 * untyped entry point. It checks the runtime type of the other entity, then hands off to the typed
 * EntityDiff of the same level.
 */
namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// A step of a protocol's step tree: a protocol step or a result step, placed under its parent by its order number.
  /// </summary>
  public abstract class Step : Entity, IExtendedEntity<Step>
  {
    protected Step()
    {
      // A new step starts with an empty list, so Extract and EntityDiff have a list to pass on for
      // a step that never had result fields set.
      ResultFields = new List<ResultField>();
    }

    public string Name { get; set; }

    public StepType Type { get; set; }

    public int OrderNumber { get; set; }

    public virtual Step Parent { get; set; }

    /// <summary>
    /// The values the step yields for each well or sample.
    /// </summary>
    public List<ResultField> ResultFields { get; set; }

    public virtual IList<IProperty> Extract()
    {
      return new List<IProperty>
      {
        Property.Create("Name", Name),
        Property.Create("OrderNumber", OrderNumber),
        Property.Create("Parent", Parent, false),
        Property.Create("ResultFields", ResultFields)
      };
    }

    public virtual IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      // A null other is let through. It reaches EntityDiff as null and yields an empty list. Only
      // a non-null entity of another type throws.
      if (other != null && !(other is Step))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(Step).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as Step);
    }

    public IList<IDiffProperty> EntityDiff(Step other)
    {
      var list = new RejectNullList();
      // Without another step there is nothing to compare, so the list comes back empty rather than
      // listing every property.
      if (other != null)
      {
        // Id is compared here but is not part of Extract.
        list.Add(DiffProperty.Create("Id", Id, other.Id));
        list.Add(DiffProperty.Create("Name", Name, other.Name));
        list.Add(DiffProperty.Create("OrderNumber", OrderNumber, other.OrderNumber));
        list.Add(DiffProperty.Create("Parent", Parent, other.Parent, false));
        list.Add(DiffProperty.Create("ResultFields", ResultFields, other.ResultFields));
      }

      return list;
    }
  }

  /// <summary>
  /// A step the instrument executes.
  /// </summary>
  public abstract class ProtocolStep : Step, IExtendedEntity<ProtocolStep>, IProtocolStep
  {
    public TimeSpan? Duration { get; set; }

    public override IList<IProperty> Extract()
    {
      var ret = base.Extract();
      ret.Add(Property.Create("Duration", Duration));
      return ret;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      // A plain Step that is not a ProtocolStep is refused here, even though Step.Diff would
      // accept it.
      if (other != null && !(other is ProtocolStep))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(ProtocolStep).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as ProtocolStep);
    }

    public IList<IDiffProperty> EntityDiff(ProtocolStep other)
    {
      // This runs the Step-level comparison first. The result is Id, Name, OrderNumber, Parent and
      // ResultFields, followed by Duration.
      var ret = base.EntityDiff(other);
      if (other != null)
      {
        ret.Add(DiffProperty.Create("Duration", Duration, other.Duration));
      }

      return ret;
    }
  }

  /// <summary>
  /// A calculation on the data of its parent step.
  /// </summary>
  public abstract class ResultStep : Step, IExtendedEntity<ResultStep>
  {
    protected ResultStep()
    {
      SampleGroups = new List<SampleGroup>();
    }

    /// <summary>
    /// The sample groups the step calculates.
    /// </summary>
    public virtual List<SampleGroup> SampleGroups { get; set; }

    public override IList<IProperty> Extract()
    {
      var ret = base.Extract();
      // The sample groups are appended after the Step properties, which Extract already put in the
      // list.
      ret.Add(Property.Create("SampleGroups", SampleGroups, false));
      return ret;
    }

    public override IList<IDiffProperty> Diff(IExtendedEntity other)
    {
      if (other != null && !(other is ResultStep))
      {
        throw new ArgumentException(
          $"Parameter type {other.GetType().Name} is not supported, {typeof(ResultStep).Name} required.",
          nameof(other));
      }

      return EntityDiff(other as ResultStep);
    }

    public IList<IDiffProperty> EntityDiff(ResultStep other)
    {
      // A ResultStep diff lists the five Step-level entries first and then SampleGroups, so
      // callers see the same order as in Extract.
      var ret = base.EntityDiff(other);
      if (other != null)
      {
        ret.Add(DiffProperty.Create("SampleGroups", SampleGroups, other.SampleGroups, false));
      }

      return ret;
    }
  }

  public static class StepDiffExtensions
  {
    /// <summary>
    /// Adds the difference of a step property (none where equal).
    /// </summary>
    public static void AddStepPropertyDiffs(this IList<IDiffProperty> list, string name, Step value, Step other, bool changeToEntityReference)
    {
      // The pair is added through a single DiffProperty.Create call with the given name and flag.
      // This lets a subclass add its own step-valued properties the same way Parent is added.
      list.Add(DiffProperty.Create(name, value, other, changeToEntityReference));
    }
  }

  public interface IKineticLoopStep
  {
  }

  public interface IAreaStep
  {
  }

  /// <summary>
  /// A step the instrument executes.
  /// </summary>
  public interface IProtocolStep
  {
  }
}
