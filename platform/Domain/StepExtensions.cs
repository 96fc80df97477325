namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// The kinds of steps and the walk up the step tree.
  /// </summary>
  public static class StepExtensions
  {
    private static readonly StepType[] AbsorbanceSteps =
    {
      StepType.PhotometricFilterMeasurement, StepType.PhotometricMultiWavelengthMeasurement, StepType.PhotometricSpectrumMeasurement,
      StepType.PLCMeasurement, StepType.Photometric, StepType.PhotometricMeasurement,
    };

    private static readonly StepType[] FluorescenceSteps =
    {
      StepType.FluorometricMultiWLMeasurementStep, StepType.FluorometricSpectrumMeasurementStep, StepType.OmegaFluorescence,
      StepType.FluorometricMeasurement, StepType.TimeResolvedFluorescenceMultiwavelength, StepType.TimeResolvedFluorescenceSpectrum,
      StepType.TimeResolvedFluorescenceFilter,
    };

    private static readonly StepType[] PhotonSteps =
    {
      StepType.LuminometricMeasurementStep, StepType.LuminometricSpectrumMeasurementStep, StepType.LuminescenceMeasureCap,
      StepType.AlphaFilterMeasurement,
    };

    private static readonly StepType[] ControlSteps =
    {
      StepType.KineticLoopStep, StepType.AreaDefinition, StepType.WellLoop, StepType.MultipointEvaluation, StepType.BracketLoopLeft,
    };

    private static readonly StepType[] OtherProtocolSteps =
    {
      StepType.PlateIn, StepType.PlateOut, StepType.Pause, StepType.Shake, StepType.DispenseInMeasure, StepType.BracketLoopRight,
      StepType.IterationDone,
    };

    public static bool IsMeasurementStepType(this StepType type)
    {
      return AbsorbanceSteps.Contains(type) || FluorescenceSteps.Contains(type) || PhotonSteps.Contains(type);
    }

    /// <summary>
    /// A step that holds protocol steps: a loop or an area.
    /// </summary>
    public static bool IsControlStepType(this StepType type)
    {
      return ControlSteps.Contains(type);
    }

    /// <summary>
    /// A step the instrument executes (the others are result steps).
    /// </summary>
    public static bool IsProtocolStepType(this StepType type)
    {
      return type.IsMeasurementStepType() || type.IsControlStepType() || OtherProtocolSteps.Contains(type);
    }

    public static bool IsResultStep(this Step step)
    {
      return step is ResultStep;
    }

    public static bool IsMeasurementStep(this Step step)
    {
      return step.Type.IsMeasurementStepType();
    }

    public static bool IsInsideKineticLoop(this Step step)
    {
      return step.IsAncestor(StepType.KineticLoop);
    }

    public static bool IsInsideArea(this Step step)
    {
      return step.IsAncestor(StepType.AreaDefinition);
    }

    public static bool IsInsideWellLoop(this Step step)
    {
      return step.IsAncestor(StepType.WellLoop);
    }

    /// <summary>
    /// Whether one of the step's ancestors is of the type.
    /// </summary>
    public static bool IsAncestor(this Step step, StepType type)
    {
      return step.GetAncestor(type) != null;
    }

    /// <summary>
    /// The nearest ancestor of the type, or null.
    /// </summary>
    public static Step GetAncestor(this Step step, StepType type)
    {
      return Ancestors(step).FirstOrDefault(s => s.Type == type);
    }

    /// <summary>
    /// The nearest ancestor that is a measurement step, or null.
    /// </summary>
    public static Step GetMeasurementStepTypeAncestor(this Step step)
    {
      return Ancestors(step).FirstOrDefault(s => s.Type.IsMeasurementStepType());
    }

    public static T GetNearestAncestor<T>(this Step step) where T : Step
    {
      return Ancestors(step).OfType<T>().FirstOrDefault();
    }

    public static bool HasOneOfThoseAsAncestor(this Step step, List<StepType> types, bool includeSelf)
    {
      return (includeSelf && types.Contains(step.Type)) || Ancestors(step).Any(s => types.Contains(s.Type));
    }

    /// <summary>
    /// True where the predicate holds for the step or one of its ancestors, else null.
    /// </summary>
    public static bool? WalkToRootStep(this Step step, Func<Step, bool> predicate)
    {
      return predicate(step) || Ancestors(step).Any(predicate) ? true : (bool?)null;
    }

    /// <summary>
    /// The types of the step and its ancestors, the step first. A measurement step is named by the kind of data it
    /// yields (Absorbance, Fluorescence, Photon) and ends the list: a result chain ends at its measurement.
    /// </summary>
    public static IEnumerable<StepType> GetParentStepTypes(this Step step)
    {
      var types = new List<StepType>();
      for (var s = step; s != null; s = s.Parent)
      {
        if (s.Type.IsMeasurementStepType())
        {
          types.Add(AbsorbanceSteps.Contains(s.Type) ? StepType.Absorbance : FluorescenceSteps.Contains(s.Type) ? StepType.Fluorescence : StepType.Photon);
          break;
        }

        types.Add(s.Type);
      }

      return types;
    }

    private static IEnumerable<Step> Ancestors(Step step)
    {
      for (var s = step.Parent; s != null; s = s.Parent)
      {
        yield return s;
      }
    }
  }
}
