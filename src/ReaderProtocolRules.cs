/*
 * Implements the reader's protocol rules on top of ProtocolRulesBase by answering questions about
 * the plate layout and protocol held in CurrentSession. Plate queries such as cuvette or microdrop
 * detection, well count and well diameter read CurrentSession.PlateLayout. Step queries look a
 * step up by id through GetStep and cast it to the expected step kind, returning false or a
 * default when the cast fails. The protected validators append ValidationError entries to a list
 * the caller supplies and return false on failure, so one pass can collect several errors. The PLC
 * helpers combine protocol flags with plate-template checks, and both shake-time overloads
 * delegate to one private check against instrument maxima.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Instrument;
using Brimerel.MIP.Reader.Domain.Resources;

namespace Brimerel.MIP.Reader.Domain
{
    public class ReaderProtocolRules : ProtocolRulesBase
    {
        public ReaderProtocolRules(Session session) : base(session)
        {
        }

        #region abstract members implementation

        /// <summary>
        /// True as soon as any plate in the layout uses a cuvette template, so a layout mixing
        /// cuvettes and plates counts as cuvette.
        /// </summary>
        public override bool IsCuvetteTemplate
        {
            get
            {
                return CurrentSession.PlateLayout.Plates.Any(p => p.PlateTemplate.Type == PlateTemplateType.Cuvette);
            }
        }

        /// <summary>
        /// Like IsCuvetteTemplate, one microdrop plate is enough to make this true for the whole
        /// layout.
        /// </summary>
        public override bool IsMicroDropTemplate
        {
            get
            {
                return CurrentSession.PlateLayout.Plates.Any(p => p.PlateTemplate.Type == PlateTemplateType.Microdrop);
            }
        }

        /// <summary>
        /// Gives a single well count only when every plate's template agrees; with an empty plate
        /// list LINQ Max itself throws InvalidOperationException.
        /// </summary>
        public override int GetNumberOfWellsInPlate()
        {
            var max = CurrentSession.PlateLayout.Plates.Max(p => p.PlateTemplate.GetWellCount());
            var min = CurrentSession.PlateLayout.Plates.Min(p => p.PlateTemplate.GetWellCount());

            // Plates of 96 and 384 wells give max 384 and min 96, so the call throws rather than
            // picking one.
            if ( max != min )
            {
                throw new InvalidOperationException("There are different sizes of plates, can not get unambiguous well count");
            }
            return min;
        }

        /// <summary>
        /// Returns a new list each call, so callers may modify it; without a session or layout the
        /// selection is empty rather than null.
        /// </summary>
        public override IEnumerable<WellLocation> GetDefaultAreaSelection()
        {
            var area = new List<WellLocation>();
            if ( CurrentSession != null && CurrentSession.PlateLayout != null )
            {
                area.AddRange(CurrentSession.PlateLayout.GetNonEmptyWellLocationsFromFirstPlate());
            }
            return area;
        }

        /// <summary>
        /// Unlike the neighbouring queries, a missing session, layout or default template is an
        /// error here, each with its own message, and the diameter always comes from the default
        /// template.
        /// </summary>
        public override decimal GetWellDiameter()
        {
            if ( CurrentSession == null )
            {
                throw new InvalidOperationException("Session is missing.");
            }
            if ( CurrentSession.PlateLayout == null )
            {
                throw new InvalidOperationException("Plate layout is missing.");
            }
            if ( CurrentSession.PlateLayout.DefaultPlateTemplate == null )
            {
                throw new InvalidOperationException("Plate template is missing.");
            }
            return CurrentSession.PlateLayout.DefaultPlateTemplate.WellTopDiameter;
        }

        /// <summary>
        /// Falls back to a single point when no session is set.
        /// </summary>
        public override int GetWellDiameterPointCount(Guid stepId)
        {
            if ( CurrentSession != null )
            {
                return CurrentSession.GetWellDiameterPointCount(stepId);
            }
            return 1;
        }

        /// <summary>
        /// Allowed only for a PhotometricMeasurementStep of type PathLengthCorrection or
        /// PreMeasurementPlcSequence whose default template exists, is not a cuvette, and has
        /// exactly 96 or 384 wells; every other case returns false.
        /// </summary>
        public override bool IsPathLengthCorrectionAllowed(Guid stepId)
        {
            var step = GetStep(stepId) as PhotometricMeasurementStep;
            if ( step != null )
            {
                if ( step.Type == StepType.PathLengthCorrection || step.Type == StepType.PreMeasurementPlcSequence )
                {
                    var plateLayout = CurrentSession != null ? CurrentSession.PlateLayout : null;
                    var template = plateLayout != null ? plateLayout.DefaultPlateTemplate : null;
                    if ( template == null )
                    {
                        return false;
                    }

                    if ( template.Type == PlateTemplateType.Cuvette )
                    {
                        return false;
                    }

                    var wellCount = template.WellCount;
                    return wellCount == 96 || wellCount == 384;
                }
            }
            return false;
        }

        /// <summary>
        /// Estimates the run time of a kinetic loop from LoopCount and IterationInterval; a missing
        /// step, a missing or non-positive loop count, or a missing or zero interval leaves
        /// estimate at zero and returns false.
        /// </summary>
        public override bool GetEstimatedTotalTime(out TimeSpan estimate, Guid stepId)
        {
            estimate = TimeSpan.Zero;
            KineticLoopStep step = GetStep(stepId) as KineticLoopStep;

            if ( step == null || step.LoopCount == null || step.LoopCount <= 0 ||
                step.IterationInterval == null || step.IterationInterval.Value == TimeSpan.Zero )
            {
                return false;
            }

            // That last read doesnt count due to the fact you press stop and no more interval is required
            var totalInMs = step.IterationInterval.Value.TotalMilliseconds * (step.LoopCount.Value - 1);
            // With a 30 s interval and 5 loops this gives 30000 × 4 = 120000 ms, two minutes.
            estimate = TimeSpan.FromMilliseconds(totalInMs);

            return true;
        }
        /// <summary>
        /// Derives the kinetic iteration count from TotalDuration and IterationInterval and returns
        /// false whenever no usable count exists; num stays 0 except in the
        /// interval-longer-than-duration case.
        /// </summary>
        public override bool GetNumberOfKineticIterations(out int num, Guid stepId)
        {
            const int HOW_MANY_DAYS_CAN_BE_KINETIC = 7;
            num = 0;
            var step = GetStep(stepId) as KineticLoopStep;
            if ( step == null || step.IterationInterval == null || step.TotalDuration == null ||
                step.TotalDuration == TimeSpan.Zero || step.IterationInterval == TimeSpan.Zero )
            {
                return false;
            }

            // Durations above seven days are rejected; seven days is 604,800,000 ms, which still
            // fits the int conversion below.
            if ( step.TotalDuration.Value > TimeSpan.FromDays(HOW_MANY_DAYS_CAN_BE_KINETIC) )
            {
                return false;
            }

            int totalInMs = Convert.ToInt32(step.TotalDuration.Value.TotalMilliseconds);
            int intervalInMs = Convert.ToInt32(step.IterationInterval.Value.TotalMilliseconds);

            // Guards the division, since a positive interval under half a millisecond rounds to 0
            // in Convert.ToInt32.
            if ( intervalInMs == 0 )
            {
                return false;
            }

            // An interval longer than the whole duration still reports one iteration through num,
            // but the method returns false.
            if ( intervalInMs > totalInMs )
            {
                num = 1;
                return false;
            }

            // A read is counted at both ends of the duration: 60 s total with a 10 s interval
            // gives 60000 / 10000 = 6, plus 1, so 7 iterations.
            num = totalInMs / intervalInMs;
            num = num + 1;
            // The count is capped at 1000 iterations.
            if ( num > 1000 )
            {
                num = 1000;
            }

            return true;
        }

        /// <summary>
        /// Returns false without adding any error when the session, protocol, layout or default
        /// template is missing; otherwise the only check is plate height for protocols that
        /// dispense.
        /// </summary>
        public override bool PreExecutionProtocolCheck(bool checkPlateBeforeExecution, List<PreExecutionInformation> errors)
        {
            if ( CurrentSession != null && CurrentSession.Protocol != null && CurrentSession.PlateLayout != null && CurrentSession.PlateLayout.DefaultPlateTemplate != null )
            {
                var runnable = true;
                // A protocol with dispense steps needs the default template's PhysicalSizeZ to
                // reach the dispensing minimum; a lower plate adds a ProtocolDispenseLowPlate
                // entry carrying that minimum in its message.
                if ( CurrentSession.Protocol.HasDispenseSteps() && CurrentSession.PlateLayout.DefaultPlateTemplate.PhysicalSizeZ < ReaderCommonConstants.MIN_PLATE_PHYSICAL_Z_SIZE_FOR_DISPENSING_MM )
                {
                    var errorInfo = new PreExecutionInformation(PreExecutionInformationType.ProtocolDispenseLowPlate)
                    {
                        Message = String.Format(Resources.Reader_Domain.RulesErrorDispensePlateTooLow, ReaderCommonConstants.MIN_PLATE_PHYSICAL_Z_SIZE_FOR_DISPENSING_MM)
                    };
                    errors.Add(errorInfo);
                    runnable = false;
                }
                return runnable;
            }
            return false;
        }

        #endregion

        #region protected methods

        protected MeasurementStep GetMeasurementStep(Guid stepId)
        {
            return GetStep(stepId) as MeasurementStep;
        }

        /// <summary>
        /// Validates an area definition against the current layout and throws if the session,
        /// layout or default template is missing.
        /// </summary>
        protected bool ValidateAreaStep(AreaDefinitionStep step, List<ValidationError> errors)
        {
            bool ret = true;

            if ( CurrentSession == null || CurrentSession.PlateLayout == null || CurrentSession.PlateLayout.DefaultPlateTemplate == null )
            {
                throw new Exception("Current session not set or platelayout does not exist");
            }

            // A cuvette layout rejects any area step outright, and the later checks are skipped,
            // so each call adds at most one error.
            if ( IsCuvetteTemplate )
            {
                errors.Add(new ValidationError
                {
                    Category = ValidationErrorCategory.ProtocolError,
                    Severity = Severity.Error,
                    Property = "WellLocations",
                    Message = Resources.Reader_Domain.RulesErrorAreaWithCuvette,
                    StepId = step.Id
                });
                ret = false;
            }
            else if ( step.WellLocations == null || step.WellLocations.Count == 0 )
            {
                errors.Add(new ValidationError
                {
                    Category = ValidationErrorCategory.ProtocolError,
                    Severity = Severity.Error,
                    Property = "WellLocations",
                    Message = Resources.Reader_Domain.RulesErrorAreaSelectionEmpty,
                    StepId = step.Id
                });
                ret = false;
            }
            else
            {
                // Each selected well must match an existing well by plate id and X and Y
                // coordinate.
                IEnumerable<WellLocation> wellLocations = CurrentSession.PlateLayout.GetAllWellLocations();

                foreach ( WellLocation loc in step.WellLocations )
                {
                    if ( !wellLocations.Any(w => w.Plate.Id == loc.Plate.Id && w.Coordinate.X == loc.Coordinate.X && w.Coordinate.Y == loc.Coordinate.Y) )
                    {
                        errors.Add(new ValidationError
                        {
                            Category = ValidationErrorCategory.ProtocolError,
                            Severity = Severity.Error,
                            Property = "WellLocations",
                            Message = Resources.Reader_Domain.RulesErrorAreaWellsNotExist,
                            StepId = step.Id
                        });
                        ret = false;
                        // Stops at the first missing well, so one error is reported however many
                        // wells are absent.
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Both checks can fail in one call, adding two errors: one for missing well points and one
        /// for a multipoint pattern falling outside the ellipse of the X and Y well-point
        /// dimensions.
        /// </summary>
        protected virtual bool ValidateMeasurementStep(MeasurementStep step, List<ValidationError> errors)
        {
            bool ret = true;

            if ( step.WellPoints == null || step.WellPoints.Count == 0 )
            {
                errors.Add(new ValidationError
                {
                    Category = ValidationErrorCategory.ProtocolError,
                    Severity = Severity.Error,
                    Property = "WellPoints",
                    Message = Resources.Reader_Domain.RulesErrorNoMeasurementPoint,
                    StepId = step.Id
                });
                ret = false;
            }

            if ( step.IsMultipoint && CommonHelpers.IsPointOutsideEllipse((step.GetWellPoints2D(0)), step.WellPointsXDimension, step.WellPointsYDimension) )
            {
                errors.Add(new ValidationError
                {
                    Category = ValidationErrorCategory.ProtocolError,
                    Severity = Severity.Error,
                    Property = "WellPoints",
                    Message = Resources.Reader_Domain.RulesErrorMultipointOutside,
                    StepId = step.Id
                });
                ret = false;
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// A pause must say whether it waits for the user; when UserAction is false a PauseTime of
        /// at least one second is required, so 0.5 s or a missing time fails, while a true
        /// UserAction needs no time.
        /// </summary>
        protected virtual bool ValidatePauseStep(PauseStep step, List<ValidationError> errors)
        {
            bool ret = true;

            if ( step.UserAction == null )
            {
                errors.Add(new ValidationError
                {
                    Category = ValidationErrorCategory.ProtocolError,
                    Severity = Severity.Error,
                    Property = "UserAction",
                    Message = Resources.Reader_Domain.RulesErrorSelectPauseType,
                    StepId = step.Id
                });
                ret = false;
            }
            else if ( step.UserAction.Value == false )
            {
                if ( step.PauseTime == null || step.PauseTime.Value < TimeSpan.FromSeconds(1) )
                {
                    errors.Add(new ValidationError
                    {
                        Category = ValidationErrorCategory.ProtocolError,
                        Severity = Severity.Error,
                        Property = "PauseTime",
                        Message = Resources.Reader_Domain.RulesErrorPauseTimeTooSmall,
                        StepId = step.Id
                    });
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Throws if the session, plates, protocol or steps are missing; when no PLC measurement is
        /// selected blanks are not needed, otherwise at least one plate must hold a blank.
        /// </summary>
        protected bool CheckPlcBlanks()
        {
            if ( CurrentSession == null || CurrentSession.PlateLayout == null || CurrentSession.PlateLayout.Plates == null || CurrentSession.Protocol == null || CurrentSession.Protocol.ProtocolSteps == null )
            {
                throw new Exception("Current session not set or platelayout does not exist");
            }
            if ( !IsPlcSelected() )
            {
                return true;
            }

            return CurrentSession.PlateLayout.HasBlankInAnyPlate();
        }

        protected bool IsPlcSelected()
        {
            if ( CurrentSession == null || CurrentSession.Protocol == null || CurrentSession.Protocol.ProtocolSteps == null )
            {
                throw new Exception("Current session not set or protocol is zilch.");
            }
            return CurrentSession.Protocol.IsPlcMeasurement();
        }

        protected bool IsNormalBeamSelected()
        {
            if ( CurrentSession == null || CurrentSession.Protocol == null || CurrentSession.Protocol.ProtocolSteps == null )
            {
                throw new Exception("Current session not set or protocol is zilch.");
            }
            return CurrentSession.Protocol.IsNormalBeamSelected();
        }

        /// <summary>
        /// A protocol without PLC is always runnable; with PLC it needs a non-empty plate list,
        /// supported templates and a blank on some plate.
        /// </summary>
        protected bool IsPlcRunnable()
        {
            if ( IsPlcSelected() )
            {
                // IsPlcSelected already throws when the session, protocol or steps are missing, so
                // this check returns false mainly for a missing or empty plate layout.
                if ( CurrentSession == null || CurrentSession.Protocol == null || CurrentSession.Protocol.ProtocolSteps == null ||
                    CurrentSession.PlateLayout == null || CurrentSession.PlateLayout.Plates == null || CurrentSession.PlateLayout.Plates.Count == 0 )
                {
                    return false;
                }
                if ( !IsPlcPlateTemplateValid() )
                {
                    return false;
                }
                return CurrentSession.PlateLayout.HasBlankInAnyPlate();
            }
            return true;
        }

        /// <summary>
        /// Reads CurrentSession.PlateLayout.Plates without null checks, so callers must have
        /// checked the layout first, as IsPlcRunnable does.
        /// </summary>
        protected bool IsPlcPlateTemplateValid()
        {
            // cuvette templates and templates other than 96 or 384 wells are not supported for PLC
            if ( IsCuvetteTemplate )
            {
                return false;
            }
            if ( !CurrentSession.PlateLayout.Plates.All(p => p.PlateTemplate.WellCount == 96 || p.PlateTemplate.WellCount == 384) )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The kinetic loop has no shake duration, so null is passed and only on and off times are
        /// checked; the reported property follows the same on-then-off order as the message.
        /// </summary>
        protected bool ValidateMaximumShakeTimes(KineticLoopStep step, out ValidationError error)
        {
            error = null;
            bool durationOk, onTimeOk, offTimeOk;
            string err;
            bool validOverall = ValidateMaximumShakeTimes
                    (null, step.ShakeOnTime, step.ShakeOffTime, out durationOk, out onTimeOk, out offTimeOk, out err);
            string propertyName = string.Empty;
            if ( !onTimeOk )
            {
                propertyName = "ShakeOnTime";
            }
            else if ( !offTimeOk )
            {
                propertyName = "ShakeOffTime";
            }

            if ( !validOverall )
            {
                error = new ValidationError
                {
                    Category = ValidationErrorCategory.ProtocolError,
                    Severity = Severity.Error,
                    Property = propertyName,
                    Message = err,
                    StepId = step.Id
                };
            }
            return validOverall;
        }

        /// <summary>
        /// Checks duration, on time and off time; the property named in the error is the first one
        /// that fails, in the same order the private check uses for the message.
        /// </summary>
        protected bool ValidateMaximumShakeTimes(ShakeStep step, out ValidationError error)
        {
            error = null;

            bool durationOk, onTimeOk, offTimeOk;
            string err;
            bool validOverall = ValidateMaximumShakeTimes
                    (step.ShakeDuration, step.OnTime, step.OffTime, out durationOk, out onTimeOk, out offTimeOk, out err);
            string propertyName = string.Empty;
            if ( !durationOk )
            {
                propertyName = "ShakeDuration";
            }
            else if ( !onTimeOk )
            {
                propertyName = "OnTime";
            }
            else if ( !offTimeOk )
            {
                propertyName = "OffTime";
            }

            if ( !validOverall )
            {
                error = new ValidationError
                {
                    Category = ValidationErrorCategory.ProtocolError,
                    Severity = Severity.Error,
                    Property = propertyName,
                    Message = err,
                    StepId = step.Id
                };
            }
            return validOverall;
        }

        /// <summary>
        /// Converts only values that are defined members of ShakingForce; null or an undefined
        /// integer yields null instead of an out-of-range enum value.
        /// </summary>
        protected ShakingForce? ToShakingForce(int? forceAsInt)
        {
            ShakingForce? force = null;
            if ( forceAsInt != null && typeof(ShakingForce).IsEnumDefined(forceAsInt.Value) )
            {
                force = (ShakingForce)forceAsInt.Value;
            }
            return force;
        }

        /// <summary>
        /// Counts the wells a measurement step covers: the enclosing well loop's WellCount if there
        /// is one, else the enclosing area's selection size, else a figure taken from the plates.
        /// </summary>
        protected int GetSelectedWellsCount(MeasurementStep step)
        {
            if ( step.IsInsideWellLoop() )
            {
                // Reads WellCount.Value directly, so the enclosing well loop must have its count
                // set.
                return (step.GetAncestor(StepType.WellLoop) as WellLoopStep).WellCount.Value;
            }

            int count = 0;
            if ( !step.IsInsideArea() )
            {
                // Keeps the largest number of wells with a replicate on any plate, but a plate
                // with none sets the count to its full well total; plates with 10 and then 0
                // replicate wells out of 96 give 96, while the reverse order also ends at 96
                // because 10 is neither above 96 nor zero.
                foreach ( var plate in CurrentSession.PlateLayout.Plates )
                {
                    int total = plate.Wells.Where(x => x.Replicate != null).Count();
                    if ( total > count )
                    {
                        count = total;
                    }
                    else if ( total == 0 )
                    {
                        count = plate.Wells.Count;
                    }

                }
            }
            else
            {
                count = (step.GetAncestor(StepType.AreaDefinition) as AreaDefinitionStep).WellLocations.Count;
            }
            return count;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Null values count as within limits, and the maxima come from InstrumentCapability; the
        /// message names only the first limit exceeded, checked as duration, then on time, then off
        /// time, while the result is false if any of the three fails.
        /// </summary>
        private bool ValidateMaximumShakeTimes(TimeSpan? duration, TimeSpan? onTime, TimeSpan? offTime,
                out bool durationOk, out bool onTimeOk, out bool offTimeOk, out string error)
        {
            error = null;
            TimeSpan durationMax, onTimeMax, offTimeMax;
            InstrumentCapability.GetShakeTimingMaximumValues(out durationMax, out onTimeMax, out offTimeMax);
            durationOk = (duration == null || duration.Value <= durationMax);
            onTimeOk = (onTime == null || onTime.Value <= onTimeMax);
            offTimeOk = (offTime == null || offTime.Value <= offTimeMax);
            if ( !durationOk )
            {
                error = string.Format(Resources.Reader_Domain.ShakeDurationAboveMaximum, durationMax.ToString());
            }
            else if ( !onTimeOk )
            {
                error = string.Format(Resources.Reader_Domain.ShakeOnTimeAboveMaximum, onTimeMax.ToString());
            }
            else if ( !offTimeOk )
            {
                error = string.Format(Resources.Reader_Domain.ShakeOffTimeAboveMaximum, offTimeMax.ToString());
            }
            return (durationOk && onTimeOk && offTimeOk);

        }
        #endregion
    }
}
