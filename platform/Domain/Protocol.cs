namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// The steps of a session: the protocol steps the instrument executes and the result steps computed from their data.
  /// The tree is held by each step's Parent (null at the root) and its OrderNumber among its sisters.
  /// </summary>
  public class Protocol : Entity
  {
    public Protocol()
    {
      ProtocolSteps = new List<ProtocolStep>();
      ResultSteps = new List<ResultStep>();
    }

    public virtual List<ProtocolStep> ProtocolSteps { get; set; }

    public virtual List<ResultStep> ResultSteps { get; set; }

    /// <summary>
    /// The temperature to keep during the run, in tenths of a degree Celsius.
    /// </summary>
    public int? MonitoringTemperature { get; set; }

    public bool CheckGasAtmosphere { get; set; }

    public Step GetStep(Guid stepId)
    {
      return (Step)ProtocolSteps.FirstOrDefault(s => s.Id == stepId) ?? ResultSteps.FirstOrDefault(s => s.Id == stepId);
    }

    /// <summary>
    /// Adds the children of a step (null: the root steps), ordered, to the list; recursively in execution order.
    /// </summary>
    public void GetChildren(Step step, List<Step> children, bool recursive = false, bool includeProtocolSteps = true, bool includeResultSteps = true)
    {
      foreach (var child in AllSteps().Where(s => s.Parent?.Id == step?.Id).OrderBy(s => s.OrderNumber))
      {
        if (child is ProtocolStep ? includeProtocolSteps : includeResultSteps)
        {
          children.Add(child);
        }

        if (recursive)
        {
          GetChildren(child, children, true, includeProtocolSteps, includeResultSteps);
        }
      }
    }

    /// <summary>
    /// The children of the step's parent, the step among them.
    /// </summary>
    public IEnumerable<Step> GetSisters(Step step)
    {
      var sisters = new List<Step>();
      GetChildren(step.Parent, sisters);
      return sisters;
    }

    /// <summary>
    /// Adds the step under its parent (null: the root), after its sister (null: last).
    /// </summary>
    public void AddStep(Step step, Step parent, Step sister)
    {
      if (step is ProtocolStep protocolStep)
      {
        ProtocolSteps.Add(protocolStep);
      }
      else
      {
        ResultSteps.Add((ResultStep)step);
      }

      Place(step, parent, sister, 1);
    }

    /// <summary>
    /// Moves the step under its parent (null: the root), after its sister (null: last).
    /// </summary>
    public void MoveAfter(Step step, Step parent, Step sister)
    {
      Place(step, parent, sister, 1);
    }

    /// <summary>
    /// Moves the step under its parent (null: the root), before the anchor (null: last).
    /// </summary>
    public void MoveBefore(Step step, Step parent, Step anchor)
    {
      Place(step, parent, anchor, 0);
    }

    /// <summary>
    /// The first step of the type after the given one in execution order.
    /// </summary>
    public Step SearchForward(Guid stepId, StepType type)
    {
      return SearchBracket(stepId, type).Item2;
    }

    /// <summary>
    /// The nearest steps of the type before and after the given one in execution order.
    /// </summary>
    public Tuple<Step, Step> SearchBracket(Guid stepId, StepType type)
    {
      var steps = ExecutionOrder();
      var index = steps.FindIndex(s => s.Id == stepId);
      if (index < 0)
      {
        return new Tuple<Step, Step>(null, null);
      }

      return new Tuple<Step, Step>(
        steps.Take(index).LastOrDefault(s => s.Type == type),
        steps.Skip(index + 1).FirstOrDefault(s => s.Type == type));
    }

    public void RemovePLCSteps()
    {
      foreach (var step in ProtocolSteps.Where(s => s.Type == StepType.PLCMeasurement).ToList())
      {
        var removed = new List<Step> { step };
        GetChildren(step, removed, true);
        ProtocolSteps.RemoveAll(s => removed.Contains(s));
        ResultSteps.RemoveAll(s => removed.Contains(s));
        Renumber(step.Parent);
      }
    }

    /// <summary>
    /// The steps a pathlength correction reading goes before: the dispense steps, which change the liquid in the wells.
    /// </summary>
    public IEnumerable<ProtocolStep> GetPlcStepAnchors()
    {
      return ExecutionOrder().Where(s => s.Type == StepType.DispenseInMeasure).Cast<ProtocolStep>().ToList();
    }

    public ProtocolStep GetLastProtocolStep()
    {
      return ProtocolSteps.Where(s => s.Parent == null).OrderBy(s => s.OrderNumber).LastOrDefault();
    }

    /// <summary>
    /// Whether the step is inside a kinetic loop that holds one dispense step.
    /// </summary>
    public bool IsInSingleDispenseLoop(Guid stepId)
    {
      var loop = GetStep(stepId)?.GetAncestor(StepType.KineticLoop);
      if (loop == null)
      {
        return false;
      }

      var children = new List<Step>();
      GetChildren(loop, children, true, true, false);
      return children.Count(s => s.Type == StepType.DispenseInMeasure) == 1;
    }

    private IEnumerable<Step> AllSteps()
    {
      return ProtocolSteps.Cast<Step>().Concat(ResultSteps);
    }

    private List<Step> ExecutionOrder()
    {
      var steps = new List<Step>();
      GetChildren(null, steps, true, true, false);
      return steps;
    }

    private void Place(Step step, Step parent, Step sister, int offset)
    {
      var sisters = new List<Step>();
      GetChildren(parent, sisters);
      sisters.Remove(step);
      var index = sister != null && sisters.Contains(sister) ? sisters.IndexOf(sister) + offset : sisters.Count;
      sisters.Insert(index, step);
      var oldParent = step.Parent;
      step.Parent = parent;
      Number(sisters);
      if (oldParent?.Id != parent?.Id)
      {
        Renumber(oldParent);
      }
    }

    private void Renumber(Step parent)
    {
      var sisters = new List<Step>();
      GetChildren(parent, sisters);
      Number(sisters);
    }

    private static void Number(List<Step> sisters)
    {
      for (var i = 0; i < sisters.Count; i++)
      {
        sisters[i].OrderNumber = i;
      }
    }
  }
}
