namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// The rules a module applies to the result steps of a protocol: which result step may follow which.
  /// </summary>
  public abstract class ResultRulesBase
  {
    protected ResultRulesBase(Session session)
    {
    }

    protected ResultRulesBase()
    {
    }

    public abstract int[] ClassificationDefaultColors { get; }

    /// <summary>
    /// Whether the child may hang under a step with the parent-type chain (its own type first; null: the root).
    /// </summary>
    public abstract bool CanHaveThisAsChild(IEnumerable<StepType> parents, StepType child, IEnumerable<StepType> grandChildren = null);

    /// <summary>
    /// The result step types that may hang under a step with the parent-type chain (empty or null: the root).
    /// </summary>
    public IEnumerable<StepType> GetAvailableStepTypes(IEnumerable<StepType> parents)
    {
      var chain = parents != null && parents.Any() ? parents.ToList() : null;
      return ResultStepTypes.All.Where(t => CanHaveThisAsChild(chain, t)).ToList();
    }
  }

  /// <summary>
  /// Offers the result steps a module's rules allow; the rules are the module's own <see cref="ResultRulesBase"/>.
  /// </summary>
  public abstract class ResultManager
  {
    protected ResultManager(IDomainStepCreator domainStepCreator)
    {
      var rulesType = GetType().Assembly.GetTypes()
        .Single(t => typeof(ResultRulesBase).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
      Rules = (ResultRulesBase)Activator.CreateInstance(rulesType);
    }

    public ResultRulesBase Rules { get; }

    public abstract IEnumerable<StepType> GetAllowedResultSteps(Step parent = null);
  }

  /// <summary>
  /// The kinds of result steps.
  /// </summary>
  public static class ResultStepTypes
  {
    /// <summary>
    /// The result step types the rules judge, each value once.
    /// </summary>
    public static readonly StepType[] All =
    {
      StepType.RawData, StepType.BlankSubtraction, StepType.DilutionCorrection, StepType.KineticReduction, StepType.StandardCurveValue,
      StepType.RatioValue, StepType.Count, StepType.ConcentrationValue, StepType.MeanSDCV, StepType.AverageSDCV,
      StepType.SpectralReduction, StepType.StandardCurve, StepType.Normalization, StepType.Classification, StepType.Graph,
      StepType.DoseResponse, StepType.QualityControl, StepType.PathLengthCorrection, StepType.MultipointReduction, StepType.AutoExport,
      StepType.Timepoint, StepType.Wavelength,
    };

    /// <summary>
    /// A result step that stands at the root of the results: the raw data.
    /// </summary>
    public static bool IsResultRootStepType(this StepType type)
    {
      return type == StepType.RawData;
    }

    /// <summary>
    /// A step under which result steps hang directly: a measurement, named by the kind of data it yields, or a result step.
    /// </summary>
    public static bool IsAllowedAsDirectResultStepParent(this StepType type)
    {
      return type == StepType.Absorbance || type == StepType.Fluorescence || type == StepType.Photon || All.Contains(type);
    }
  }
}
