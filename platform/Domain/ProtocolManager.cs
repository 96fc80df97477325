namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Makes the steps of a protocol; an instrument module hands in its own creator.
  /// </summary>
  public interface IDomainStepCreator
  {
    ProtocolStep CreateProtocolStep(StepType protocolStepType, IEnumerable<WellLocation> nonEmptyWells = null, string name = null, int measureGroupSize = 1);

    ResultStep CreateResultStep(StepType resultStepType, string name = null, Step parent = null);
  }

  /// <summary>
  /// Edits the step tree of a session's protocol: adds steps made by the creator and moves them.
  /// </summary>
  public abstract class ProtocolManager
  {
    private readonly IDomainStepCreator _domainStepCreator;
    private Session _session;
    private Step _newStep;

    protected ProtocolManager(IDomainStepCreator domainStepCreator)
    {
      _domainStepCreator = domainStepCreator;
    }

    public Protocol Protocol => _session?.Protocol;

    public void SetSession(Session session)
    {
      _session = session;
    }

    /// <summary>
    /// Creates a step of the type under its parent, after its sister (none: last); returns its id, or an empty id
    /// where the parent is unknown or may not hold the step.
    /// </summary>
    public virtual Guid AddStep(StepType type, string name = null, Guid parentId = default, Guid sisterId = default)
    {
      var parent = parentId == default ? null : Protocol.GetStep(parentId);
      if (parentId != default && parent == null)
      {
        return default;
      }

      Step step = type.IsProtocolStepType()
        ? (Step)_domainStepCreator.CreateProtocolStep(type, _session.PlateLayout.GetNonEmptyWellLocationsFromFirstPlate(), name)
        : _domainStepCreator.CreateResultStep(type, name, parent);
      _newStep = step;
      var canAdd = CanHaveAsChild(step.Id, parentId);
      _newStep = null;
      if (!canAdd)
      {
        return default;
      }

      Protocol.AddStep(step, parent, Protocol.GetStep(sisterId));
      return step.Id;
    }

    /// <summary>
    /// A step may move under a parent that may hold it, and not into its own subtree.
    /// </summary>
    public virtual bool CanMoveStep(Guid stepId, Guid parentId = default, Guid sisterId = default)
    {
      var step = Protocol.GetStep(stepId);
      var parent = parentId == default ? null : Protocol.GetStep(parentId);
      if (step == null || (parentId != default && parent == null))
      {
        return false;
      }

      for (var s = parent; s != null; s = s.Parent)
      {
        if (s.Id == stepId)
        {
          return false;
        }
      }

      var sister = sisterId == default ? null : Protocol.GetStep(sisterId);
      if (sisterId != default && (sister == null || sister.Parent?.Id != parent?.Id))
      {
        return false;
      }

      return CanHaveAsChild(stepId, parentId);
    }

    public virtual bool MoveStep(Guid stepId, Guid parentId = default, Guid sisterId = default)
    {
      if (!CanMoveStep(stepId, parentId, sisterId))
      {
        return false;
      }

      DoMoveStep(stepId, parentId, sisterId);
      return true;
    }

    /// <summary>
    /// Moves the step under its parent (none: the root), after its sister (none: last).
    /// </summary>
    public void DoMoveStep(Guid stepId, Guid parentId = default, Guid sisterId = default)
    {
      Protocol.MoveAfter(Protocol.GetStep(stepId), Protocol.GetStep(parentId), Protocol.GetStep(sisterId));
    }

    public virtual bool UpdateStepOrder()
    {
      return false;
    }

    /// <summary>
    /// A step of the protocol, or the one being added.
    /// </summary>
    public Step GetStep(Guid stepId)
    {
      return _newStep != null && _newStep.Id == stepId ? _newStep : Protocol.GetStep(stepId);
    }

    /// <summary>
    /// The root and control steps hold protocol steps; measurement and result steps hold result steps.
    /// </summary>
    protected virtual bool CanHaveAsChild(Guid stepId, Guid parentId = default)
    {
      var step = GetStep(stepId);
      var parent = parentId == default ? null : Protocol.GetStep(parentId);
      if (step == null)
      {
        return false;
      }

      if (parent == null || parent.Type.IsControlStepType())
      {
        return step is ProtocolStep;
      }

      return step is ResultStep && (parent is ResultStep || parent.Type.IsMeasurementStepType());
    }
  }
}
