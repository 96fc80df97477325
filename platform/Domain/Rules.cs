namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public enum Severity
  {
    Warning,
    Error,
  }

  public enum ValidationErrorCategory
  {
    ProtocolError,
  }

  /// <summary>
  /// A fault found in a step's settings.
  /// </summary>
  public class ValidationError
  {
    public ValidationErrorCategory Category { get; set; }

    public Severity Severity { get; set; }

    public string Property { get; set; }

    public string Message { get; set; }

    public Guid StepId { get; set; }
  }

  public enum PreExecutionInformationType
  {
    Warning,
    Error,
    ProtocolDispenseLowPlate,
  }

  /// <summary>
  /// What the check before a run found.
  /// </summary>
  public class PreExecutionInformation
  {
    public PreExecutionInformation(PreExecutionInformationType type)
    {
      Type = type;
    }

    public PreExecutionInformationType Type { get; }

    public string Message { get; set; }
  }

  /// <summary>
  /// The rules a module applies to the protocol of a session.
  /// </summary>
  public abstract class ProtocolRulesBase : IProtocolRules
  {
    protected ProtocolRulesBase(Session session)
    {
      CurrentSession = session;
    }

    public Session CurrentSession { get; }

    public abstract bool IsCuvetteTemplate { get; }

    public abstract bool IsMicroDropTemplate { get; }

    public abstract int GetNumberOfWellsInPlate();

    public abstract IEnumerable<WellLocation> GetDefaultAreaSelection();

    public abstract decimal GetWellDiameter();

    public abstract int GetWellDiameterPointCount(Guid stepId);

    public abstract bool IsPathLengthCorrectionAllowed(Guid stepId);

    public abstract bool GetEstimatedTotalTime(out TimeSpan estimate, Guid stepId);

    public abstract bool GetNumberOfKineticIterations(out int num, Guid stepId);

    /// <summary>
    /// Checks the protocol before a run; what is found goes into the list.
    /// </summary>
    public abstract bool PreExecutionProtocolCheck(bool checkPlateBeforeExecution, List<PreExecutionInformation> errors);

    /// <summary>
    /// Asks the instrument about the type of the session's first plate; null when the protocol has no steps to run.
    /// </summary>
    public PreExecutionCheckRequest GetPreExecutionCheckRequest(bool checkPlateBeforeExecution)
    {
      if (CurrentSession.Protocol.ProtocolSteps.Count == 0)
      {
        return null;
      }

      var plate = CurrentSession.PlateLayout.Plates.FirstOrDefault();
      return new PreExecutionCheckRequest(plate?.PlateTemplate.Type ?? default, checkPlateBeforeExecution);
    }

    public Step GetStep(Guid stepId)
    {
      return CurrentSession.Protocol.GetStep(stepId);
    }
  }
}
