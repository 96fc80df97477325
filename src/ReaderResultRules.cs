/*
 * Decides which result step types may be attached under a chain of parent step types in reader
 * sessions, and lists the result fields a few step types expose. CanHaveThisAsChild handles a null
 * chain first, then checks the first parent, then applies a rule chosen by the child type. Most of
 * those rules check every parent against a list from AllowedParents through ValidateParents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;
using System.Linq;
using Brimerel.MIP.Platform.Common;

namespace Brimerel.MIP.Reader.Domain
{
  /// <summary>
  /// Result step rules for reader types
  /// </summary>
  public class ReaderResultRules : ResultRulesBase
  {
    public ReaderResultRules(Session session) : base(session)
    {
    }

    public ReaderResultRules()
    {
    }

    /// <summary>
    /// Returns the shared static array, so any change to its elements is seen by every instance.
    /// </summary>
    public override int[] ClassificationDefaultColors { get { return _classificationDefaultColors; } }

    /// <summary>
    /// Returns the list held in the static table itself, not a copy, for MeanSDCVResult and
    /// StandardCurve; any other type gets a new empty list, so callers never receive null.
    /// </summary>
    public IEnumerable<ResultField> GetAvailableResultFields(StepType type)
    {
      if (!_availableResultFields.Keys.Contains(type))
      {
        return new List<ResultField>();
      }
      return _availableResultFields[type];
    }

    private static Dictionary<StepType, List<ResultField>> _availableResultFields =
      new Dictionary<StepType, List<ResultField>>()
      {
        { StepType.MeanSDCVResult, new List<ResultField>()
          {
            ResultField.Mean, ResultField.SD, ResultField.CV, ResultField.Count
          }
        },
        { StepType.StandardCurve, new List<ResultField>()
          {
            ResultField.Mean, ResultField.SdSampleWithinReplicates
          }
        }
      };
    private static int[] _classificationDefaultColors  = new int[] { -14118853, -4118739, -16755546, -551906, -10080879 };

    /// <summary>
    /// Only the first parent is checked against the direct-parent gate; a non-null but empty
    /// parents sequence makes First() throw.
    /// </summary>
    public override bool CanHaveThisAsChild(System.Collections.Generic.IEnumerable<Platform.Domain.StepType> parents,
      Platform.Domain.StepType child,
      IEnumerable<StepType> grandChildren = null
      )
    {
      // A null chain means the child would sit at the root of the result tree.
      if (parents == null)
      {
        return child.IsResultRootStepType();
      }
      if (!parents.First().IsAllowedAsDirectResultStepParent())
      {
        return false;
      }

      // Child types missing from this switch fall through to the exception below, so a new result
      // StepType must be added here.
      switch(child)
      {
        case StepType.RawData:
          return false;
        case StepType.BlankSubtraction:
          return ValidateParents(parents, AllowedParents.BlankSubtraction);
        case StepType.DilutionCorrection:
          return ValidateParents(parents, AllowedParents.DilutionCorrection);
        case StepType.KineticReduction:
          return ValidateParents(parents, AllowedParents.KineticReduction);
        case StepType.StandardCurveValue:
        case StepType.RatioValue:
        case StepType.Count:
        case StepType.ConcentrationValue:
          return false;
        // A MeanSDCV child is refused only when MeanSDCV already appears anywhere in the chain, so
        // it cannot nest.
        case StepType.MeanSDCV:
          return parents.Contains(StepType.MeanSDCV) ? false : true;
        case StepType.MeanSDCVResult:
          return ValidateParents(parents, AllowedParents.AverageSDCV);
        case StepType.SpectralReduction:
          return ValidateParents(parents, AllowedParents.SpectralReduction);
        case StepType.StandardCurve:
          return ValidateParents(parents, AllowedParents.StandardCurve);
        case StepType.Normalization:
          return ValidateParents(parents, AllowedParents.Normalization);
        case StepType.Classification:
          return ValidateParents(parents, AllowedParents.Classification);
        case StepType.Graph:
          return ValidateParents(parents, AllowedParents.Graph);
        // Needs Normalization somewhere in the chain and every parent in the DoseResponse list:
        // {Normalization, Plate} passes, {Absorbance} fails.
        case StepType.DoseResponseCurve:
          if (!parents.Contains(StepType.Normalization))
          {
            return false;
          }
          return ValidateParents(parents, AllowedParents.DoseResponse);
        case StepType.QualityControl:
          return ValidateParents(parents, AllowedParents.QualityControl);
        case StepType.PathlengthCorrection:
          return ValidateParents(parents, AllowedParents.PathlengthCorrection);
        case StepType.MultipointReduction:
          return ValidateParents(parents, AllowedParents.MultipointReduction);
        case StepType.AutoExport:
        case StepType.Timepoint:
        case StepType.Wavelength:
          return false;
      }
      throw new NotImplementedException(String.Format("Unknown result step: '{0}'", child.ToString()));
    }

    /// <summary>
    /// True only if each candidate is in allowedSteps; an empty candidate sequence yields true. For
    /// PathlengthCorrection, {Plate, Absorbance} passes but {Plate, Well} fails because Well is not
    /// listed.
    /// </summary>
    private bool ValidateParents(IEnumerable<StepType> testCandidates, IEnumerable<StepType> allowedSteps)
    {
      foreach (var potentialParent in testCandidates)
      {
        if (!allowedSteps.Contains(potentialParent))
        {
          return false;
        }
      }
      return true;
    }

    private bool ValidateImmediateParent(StepType type)
    {
      return false;
    }
  }
}
