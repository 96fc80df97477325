/*
 * Builds new protocol and result steps with fresh ids and preset settings, chosen by a StepType
 * value. CreateProtocolStep covers plate handling, pause, area definition and PLC measurement
 * steps. CreateResultStep covers the data reduction and analysis steps, and first derives default
 * excitation and emission wavelengths from the parent step through GetDefaultWavelengths. Both
 * creation methods are virtual on an abstract class, so a derived creator can override them, and
 * any type outside their switch throws.
 */
namespace Brimerel.MIP.Reader.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Platform.Domain;

    public abstract class DomainStepCreator : IDomainStepCreator
    {
        #region Public Methods and Operators

        /// <summary>
        /// Each branch assigns a new Guid and the given name, which stays null when omitted, so two
        /// calls never share an id. Unknown types throw NotImplementedException rather than
        /// returning null.
        /// </summary>
        public virtual ProtocolStep CreateProtocolStep(StepType protocolStepType, IEnumerable<WellLocation> nonEmptyWells, string name = null, int measureGroupSize = 1)
        {
            ProtocolStep step = null;

            switch (protocolStepType)
            {
                case StepType.PlateIn:
                    step = new PlateInStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name
                    };
                    break;
                case StepType.PlateOut:
                    step = new PlateOutStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name
                    };
                    break;
                case StepType.Pause:
                    // A new pause waits five seconds without requiring a user action.
                    step = new PauseStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        UserAction = false,
                        PauseTime = TimeSpan.FromSeconds(5)
                    };
                    break;
                case StepType.AreaDefinition:
                    // The wells are copied into a new list, so later changes to the caller's
                    // collection do not reach the step; a null nonEmptyWells makes the List
                    // constructor throw ArgumentNullException.
                    step = new AreaDefinitionStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        WellLocations = new List<WellLocation>(nonEmptyWells)
                    };
                    break;
                case StepType.PLCMeasurement:
                    // The PLC step gets two photometric wavelengths, the lower and then the higher
                    // constant, each with its own new id; the casts are needed because step is
                    // typed as the base ProtocolStep.
                    step = new PLCMeasurementStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                    };

                    ((PLCMeasurementStep)step).Wavelengths.Add(new PhotometricWavelength
                    {
                        Id = Guid.NewGuid(),
                        Wavelength = ReaderCommonConstants.PLC_MEASUREMENT_WAVELENGTH_LOWER_NM
                    });
                    ((PLCMeasurementStep)step).Wavelengths.Add(new PhotometricWavelength
                    {
                        Id = Guid.NewGuid(),
                        Wavelength = ReaderCommonConstants.PLC_MEASUREMENT_WAVELENGTH_HIGHER_NM
                    });
                    break;
                default:
                    throw new NotImplementedException("Unknown Domain Step type");
            }

            return step;
        }

        /// <summary>
        /// The parent's default wavelengths are computed before the switch for every type, but only
        /// Classification, StandardCurve and DoseResponse store them, and all other branches ignore
        /// them. With no parent, or a parent that is a result step, both stay 0. An unknown type
        /// throws ArgumentException naming the type.
        /// </summary>
        public virtual ResultStep CreateResultStep(StepType resultStepType, string name = null, Step parent = null)
        {
            ResultStep step = null;
            // Both start at 0 and are overwritten by GetDefaultWavelengths, which also resets them
            // itself before any early return.
            int excitationWavelength = 0;
            int emissionWavelength = 0;

            GetDefaultWavelengths(parent, ref emissionWavelength, ref excitationWavelength);

            switch (resultStepType)
            {
                case StepType.AverageSDCV:
                    step = new AverageSDCVStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name
                    };
                    break;
                case StepType.BasicCalculation:
                    // Both wavelength pairs start at 0 and the factor at 1.0, with Difference as
                    // the calculation.
                    step = new BasicCalculationStep()
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        ExcitationWavelengthA = 0,
                        EmissionWavelengthA = 0,
                        ExcitationWavelengthB = 0,
                        EmissionWavelengthB = 0,
                        CalculationType = CalculationType.Difference,
                        Factor = 1.0,
                    };
                    break;
                case StepType.BlankSubtraction:
                    step = new BlankSubtractionStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name
                    };
                    break;
                case StepType.Classification:
                    step = new ClassificationStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        ExcitationWavelength = excitationWavelength,
                        EmissionWavelength = emissionWavelength
                    };
                    break;
                case StepType.CustomFormula:
                    step = new CustomFormulaStep()
                    {
                        Id = Guid.NewGuid(),
                        Name = name
                    };
                    break;
                case StepType.DilutionCorrection:
                    step = new DilutionCorrectionStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name
                    };
                    break;
                case StepType.Join:
                    step = new MergeDataStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                    };
                    break;
                case StepType.GraphData:
                    step = new GraphStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        GraphTitle = string.Empty,
                        XTitle = string.Empty,
                        YTitle = string.Empty
                    };
                    break;
                case StepType.KineticReduction:
                    // Kinetic reduction starts as an average from the beginning in per-minute
                    // units, with zero base and time interpolation on, a change value of 0.1, one
                    // reading and a window of 2.
                    step = new KineticReductionStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        CalculationType = CalculationType.Average,
                        FromBeginning = true,
                        RateUnit = KineticRateUnit.PerMinute,
                        ReactionType = ReactionType.Undefined,
                        KineticChangeType = KineticChangeType.Absolute,
                        ChangeValue = 0.1,
                        NumberOfReadings = 1,
                        UseZeroBase = true,
                        InterpolateTime = true,
                        KineticWindow = 2,
                    };
                    break;
                case StepType.MultipointReduction:
                    step = new MultipointReductionStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        CalculationType = CalculationType.Average
                    };
                    break;
                case StepType.NormalizationToControl:
                    // Normalization starts as a ratio against the maximum value.
                    step = new NormalizationStep()
                    {
                        Id = Guid.NewGuid(),
                        IsRatio = true,
                        UseMaxValue = true,
                        Name = name
                    };
                    break;
                case StepType.PathlengthCorrection:
                    // Starts with the default formula, path length 2, factor 0.173, formula factor
                    // 50 and an empty unit; concentrations are not calculated.
                    step = new PathlengthCorrectionStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        CalculateConcentrations = false,
                        UseAbsInSubCalculations = false,
                        UseDefaultFormula = true,
                        Unit = string.Empty,
                        PathLength = 2,
                        KFactor = 0.173,
                        FormulaFactor = 50
                    };
                    break;
                case StepType.QualityControl:
                    step = new QualityControlStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name
                    };
                    break;
                case StepType.ParallelLineAnalysis:
                    step = new ParallelLineAnalysisStep()
                    {
                        Id = Guid.NewGuid(),
                        Name = name
                    };
                    break;
                case StepType.SpectralReduction:
                    step = new SpectralReductionStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        CalculationType = CalculationType.Maximum
                    };
                    break;
                case StepType.StandardCurve:
                    // Standard curve starts as a linear regression on linear axes, neither forced
                    // through the origin nor extrapolated, with both fixed limits off but set to
                    // auto and their values null, and no saved curve; its wavelengths come from
                    // the parent.
                    step = new StandardCurveStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        FitType = CurveFitTypes.LinearRegression,
                        XAxisTransformation = Reader.Domain.ScaleType.Linear,
                        YAxisTransformation = Reader.Domain.ScaleType.Linear,
                        ForceThroughOrigin = false,
                        Extrapolate = false,
                        ExcitationWavelength = excitationWavelength,
                        EmissionWavelength = emissionWavelength,
                        HasFixedUpperLimit = false,
                        HasFixedLowerLimit = false,
                        IsFixedLowerLimitAuto = true,
                        IsFixedUpperLimitAuto = true,
                        FixedUpperLimitValue = null,
                        FixedLowerLimitValue = null,
                        UseSavedCurve = false,
                        SavedCurve = null
                    };
                    break;
                case StepType.DoseResponse:
                    // Dose response repeats the standard curve limit and axis defaults but uses
                    // the FourPL fit and starts with one enabled ED value of 50 with its own id;
                    // it has no saved-curve settings.
                    step = new DoseResponseStep
                    {
                        Id = Guid.NewGuid(),
                        Name = name,
                        FitType = CurveFitTypes.FourPL,
                        XAxisTransformation = Reader.Domain.ScaleType.Linear,
                        YAxisTransformation = Reader.Domain.ScaleType.Linear,
                        ForceThroughOrigin = false,
                        Extrapolate = false,
                        ExcitationWavelength = excitationWavelength,
                        EmissionWavelength = emissionWavelength,
                        HasFixedUpperLimit = false,
                        HasFixedLowerLimit = false,
                        IsFixedLowerLimitAuto = true,
                        IsFixedUpperLimitAuto = true,
                        FixedUpperLimitValue = null,
                        FixedLowerLimitValue = null,
                        EDValues = new List<EDValue> { new EDValue { Enabled = true, Id = Guid.NewGuid(), Value = 50 } }
                    };
                    break;
                default:
                    throw new ArgumentException(string.Format("Invalid result step type: {0}", resultStepType.ToString()));
            }

            return step;
        }

        /// <summary>
        /// Writes the default emission and excitation wavelengths for a result step placed after
        /// step. Both outputs are reset to 0 first, so any case not handled below, including null,
        /// result steps and unlisted measurement types, yields 0 and 0. Each branch casts by Type,
        /// so a step's Type must match its class.
        /// </summary>
        protected static void GetDefaultWavelengths(Step step, ref int emission, ref int excitation)
        {
            emission = 0;
            excitation = 0;

            if (step == null)
            {
                return;
            }

            if (step.IsResultStep())
            {
                return;
            }

            // Photometric multi-wavelength and filter steps set only excitation, to the lowest
            // wavelength: wavelengths 450 and 405 give excitation 405 and emission 0. An empty
            // list gives 0.
            if (step.Type == StepType.PhotometricMultiWavelengthMeasurement)
            {
                var prio = ((PhotometricMultiWavelengthMeasurementStep)step).Wavelengths.OrderBy(s => s.Wavelength).FirstOrDefault();
                excitation = prio != null ? prio.Wavelength : 0;
                return;
            }

            if (step.Type == StepType.PhotometricFilterMeasurement)
            {
                var prio = ((PhotometricFilterMeasurementStep)step).Filters.OrderBy(s => s.Wavelength).FirstOrDefault();
                excitation = prio != null ? prio.Wavelength : 0;
                return;
            }

            // A photometric spectrum uses its start wavelength as excitation, or 0 when it has
            // none.
            if (step.Type == StepType.PhotometricSpectrumMeasurement)
            {
                var photoSpectrumStep = step as PhotometricSpectrumMeasurementStep;
                excitation = photoSpectrumStep.StartWavelength ?? 0;
                return;
            }

            if (step.Type == StepType.FluorometricMultiWavelengthMeasurement)
            {
                // The entry with the lowest excitation supplies both values, so its emission is
                // taken even if another entry has a lower emission.
                var prio = ((FluorometricMultiWLMeasurementStep)step).Wavelengths.OrderBy(f => f.ExcitationWavelength).FirstOrDefault();

                emission = prio != null ? prio.EmissionWavelength : 0;
                excitation = prio != null ? prio.ExcitationWavelength : 0;
                return;
            }

            if (step.Type == StepType.FluorometricSpectrumMeasurement)
            {
                var flSpectrumStep = step as FluorometricSpectrumMeasurementStep;

                // The fixed wavelength goes to the side named by FixedWavelengthType and the start
                // wavelength to the other: a fixed excitation of 485 with start 500 gives
                // excitation 485 and emission 500. FixedWavelength must have a value, since Value
                // on an empty nullable throws InvalidOperationException.
                if (flSpectrumStep.FixedWavelengthType == WavelengthType.Excitation)
                {
                    excitation = flSpectrumStep.FixedWavelength.Value;
                    emission = flSpectrumStep.StartWavelength ?? 0;
                }
                else
                {
                    emission = flSpectrumStep.FixedWavelength.Value;
                    excitation = flSpectrumStep.StartWavelength ?? 0;
                }

                return;
            }

            if (step.Type == StepType.FluorometricFilterMeasurement)
            {
                // Unlike the sorted filter cases, the first filter in list order is used.
                var prio = ((FluorometricFilterMeasurementStep)step).Filters.FirstOrDefault();
                emission = prio != null ? prio.EmissionWavelength : 0;
                excitation = prio != null ? prio.ExcitationWavelength : 0;
                return;
            }

            if (step.Type == StepType.LuminometricMeasurement)
            {
                var luminoStep = step as LuminometricMeasurementStep;
                // Only a luminometric step that is not Normal takes an emission from its lowest
                // filter wavelength; a Normal step falls through and keeps 0 for both.
                if (!luminoStep.Normal)
                {
                    var prio = luminoStep.Filters.OrderBy(f => f.Wavelength).FirstOrDefault();
                    emission = prio != null ? prio.Wavelength : 0;
                    return;
                }
            }
            else if (step.Type == StepType.LuminometricSpectrumMeasurement)
            {
                var lumiSpecStep = step as LuminometricSpectrumMeasurementStep;
                // StartWavelength is assigned without the ?? fallback used by the other spectrum
                // cases.
                emission = lumiSpecStep.StartWavelength;
                return;
            }
            else if (step.Type == StepType.TRFMultiWavelengthMeasurement)
            {
                // As in the fluorometric case, the entry with the lowest excitation supplies both
                // values.
                var prio = ((TRFMultiWLMeasurementStep)step).Wavelengths.OrderBy(f => f.ExcitationWavelength).FirstOrDefault();
                emission = prio != null ? prio.EmissionWavelength : 0;
                excitation = prio != null ? prio.ExcitationWavelength : 0;
                return;
            }
            else if (step.Type == StepType.TRFSpectrumMeasurement)
            {
                var trfSpectrumStep = step as TRFSpectrumMeasurementStep;

                // Same rule as the fluorometric spectrum: the fixed side gets FixedWavelength, the
                // other side the start wavelength or 0.
                if (trfSpectrumStep.FixedWavelengthType == WavelengthType.Excitation)
                {
                    excitation = trfSpectrumStep.FixedWavelength.Value;
                    emission = trfSpectrumStep.StartWavelength ?? 0;
                }
                else
                {
                    emission = trfSpectrumStep.FixedWavelength.Value;
                    excitation = trfSpectrumStep.StartWavelength ?? 0;
                }

                return;
            }
            else if (step.Type == StepType.TRFFilterMeasurement)
            {
                var prio = ((TRFFilterMeasurementStep)step).Filters.FirstOrDefault();
                // A TRF filter entry may lack an emission or excitation filter; each missing one
                // gives 0 independently of the other.
                emission = prio != null && prio.EmissionFilter != null ? prio.EmissionFilter.Wavelength : 0;
                excitation = prio != null && prio.ExcitationFilter != null ? prio.ExcitationFilter.Wavelength : 0;
                return;
            }
            else if (step.Type == StepType.AlphaFilterMeasurement)
            {
                // Alpha steps set only emission, from the lowest filter wavelength: filters at 615
                // and 520 give emission 520 and excitation 0.
                var prio = ((AlphaFilterMeasurementStep)step).Filters.OrderBy(s => s.Wavelength).FirstOrDefault();
                emission = prio != null ? prio.Wavelength : 0;
                excitation = 0;
                return;
            }
        }
        #endregion
    }
}
