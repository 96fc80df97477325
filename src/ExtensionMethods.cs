/*
 * Adds extension and helper methods over the reader's protocol model. They cover validation
 * errors, sessions, steps, measurement and loop steps, shake steps, tip positions, filters, result
 * units and formula variable names. Time settings are stored as nullable TimeSpan values and
 * exposed as whole centiseconds through paired getters and setters, and nearly all of them route
 * through the private conversion helpers at the end. Wavelength counting dispatches on the step's
 * Type to per-type private counters. That count feeds IsMultiWavelength, and through it the
 * result-size estimate in GetApproxResultCount, which also finds enclosing steps through
 * GetParentIfStepType. The class holds no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Extension methods for reader domain classes.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Sorts the list in place, most severe first, and returns the same list instance so calls
        /// can chain. List.Sort is not stable, so errors of equal severity may change their
        /// relative order.
        /// </summary>
        public static List<ValidationError> SortBySeverity(this List<ValidationError> errors)
        {
            errors.Sort(delegate(ValidationError x, ValidationError y)
            {
                // Negating the comparison reverses the natural ascending order of Severity; for
                // severities 1, 3, 2 the list becomes 3, 2, 1.
                return -x.Severity.CompareTo(y.Severity);
            });

            return errors;
        }

        /// <summary>
        /// Returns a new one-element list holding the most severe error. As a side effect the
        /// caller's list is itself reordered, because SortBySeverity sorts in place before Take
        /// copies the first item.
        /// </summary>
        public static List<ValidationError> TakeSingleMostSevere(this List<ValidationError> errors)
        {
            // An empty list is returned as the same instance, so only the non-empty path yields a
            // fresh list.
            if (errors.Count <= 0)
            {
                return errors;
            }

            return errors.SortBySeverity().Take<ValidationError>(1).ToList();
        }

        #region Session

        /// <summary>
        /// Estimates how many result values a session will produce by summing, over every
        /// measurement step in the protocol, results per well times loop iterations times wells. It
        /// is an estimate: loop iteration counts derived from durations are rounded, and plates
        /// without non-empty wells are counted as full plates.
        /// </summary>
        public static int GetApproxResultCount(this Session session)
        {
            IEnumerable<ProtocolStep> measurementSteps = session.Protocol.ProtocolSteps.Where(p => p.IsMeasurementStep());
            int resultCount = 0;
            
            // The foreach variable casts each step to MeasurementStep, so every step that reports
            // IsMeasurementStep must be a MeasurementStep or the loop throws InvalidCastException.
            foreach(MeasurementStep measurement in measurementSteps)
            {
                int results = 0;
                
                int resultsPerWell = 1;

                // Only one multiplier applies. Multipoint and spot-equivalent steps use their well
                // point count and skip the wavelength check, so a multipoint step with three
                // wavelengths and four points counts four results per well, not twelve.
                if (measurement.IsMultipoint)
                {
                    resultsPerWell *= measurement.WellPoints.Count;
                }
                else if (measurement.IsFluoroSpotEquivalentMeasurement == true)
                {
                    resultsPerWell *= measurement.WellPoints.Count;
                }
                else if (measurement.IsMultiWavelength())
                {
                    resultsPerWell *= measurement.GetNumberOfWavelengths();
                }

                // Steps outside a kinetic loop count once.
                int loopCount = 1;

                // The lookup below dereferences its result, so this relies on IsInsideKineticLoop
                // being true only when a KineticLoop ancestor exists.
                if (measurement.IsInsideKineticLoop())
                {
                    KineticLoopStep loop = session.Protocol.GetParentIfStepType<KineticLoopStep>(measurement, StepType.KineticLoop);
                    // An explicit LoopCount wins and is used as is, including zero; the fallback
                    // to one further down only applies to a duration-derived count.
                    if (loop.LoopCount.HasValue)
                    {
                        loopCount = loop.LoopCount.Value;
                    }
                    else
                    {
                        // With no explicit count the loop is time limited and TotalDuration must
                        // have a value. Convert.ToInt32 rounds to nearest with ties to even: 60 s
                        // total over a 25 s interval gives 2.4, so 2 iterations.
                        if (loop.IterationInterval != null && loop.IterationInterval.Value.TotalMilliseconds != 0)
                        {
                            loopCount = Convert.ToInt32(loop.TotalDuration.Value.TotalMilliseconds / loop.IterationInterval.Value.TotalMilliseconds);
                        }
                        else
                        {
                            double defaultIntervalSeconds = 10; // Something dummy if interval is not given

                            // With a missing or zero interval the duration is divided into
                            // ten-second slots; 65 s gives 6.5, which rounds to 6 under
                            // ties-to-even.
                            loopCount = Convert.ToInt32(loop.TotalDuration.Value.TotalMilliseconds / (defaultIntervalSeconds * 1000));
                        }

                        // A duration of up to half an interval rounds to zero; forcing at least
                        // one iteration keeps such a step from contributing nothing.
                        if (loopCount <= 0)
                        {
                            loopCount = 1;
                        }
                    }
                }

                // A measurement inside an area definition counts only the area's well locations,
                // once, however many plates the layout has.
                if (measurement.IsInsideArea())
                {
                    // find parent area definition
                    AreaDefinitionStep areaStep = session.Protocol.GetParentIfStepType<AreaDefinitionStep>(measurement, StepType.AreaDefinition);
                    // The area's well count is used as is, so an area with no well locations
                    // contributes zero results.
                    int wells = areaStep.WellLocations.Count;
                    results = wells * resultsPerWell * loopCount;
                }
                else
                {
                    // Outside an area, results accumulate per plate of the layout.
                    session.PlateLayout.Plates.ForEach(p =>
                    {
                        int wells = (p.GetNonEmptyWellLocations()).Count();
                        // A plate with no non-empty wells counts every well of its template.
                        // Example: two plates, one with 10 non-empty wells and one empty 96-well
                        // plate, with 2 results per well and 3 loops, give 2*10*3 + 2*96*3 = 636.
                        wells = wells == 0 ? p.PlateTemplate.GetWellCount() : wells;
                        results += resultsPerWell * wells * loopCount;
                    });
                }

                resultCount += results;
            }

            return resultCount;
        }

        /// <summary>
        /// Walks up the Parent chain starting from the step's parent, so the step itself is never
        /// matched, and returns the nearest ancestor whose Type equals stepType, cast with as. If
        /// that ancestor is not actually a T, the result is null and the walk does not continue
        /// past it. When no ancestor matches, default(T), which is null, is returned.
        /// </summary>
        public static T GetParentIfStepType<T>(this Protocol protocol, ProtocolStep protocolStep, StepType stepType) where T : ProtocolStep
        {
            Step currentParent = protocolStep.Parent;
            while (currentParent != null)
            {
                if (currentParent.Type == stepType)
                {
                    return currentParent as T;
                }
                else if (currentParent.Parent != null)
                {
                    currentParent = currentParent.Parent;
                }
                else
                {
                    // Reaching the root ends the walk.
                    currentParent = null;
                }
            }


            return default(T);
        }

        #endregion

        #region Step

        /// <summary>
        /// True when the step itself, or a step visited by WalkToRootStep on the way to the root,
        /// is a multipoint or spot-equivalent measurement, or is any BasicCalculationStep.
        /// </summary>
        public static bool HasMultipointMeasurementAsAncestorOrSelf(this Step step)
        {
            Func<Step, bool> predicate = delegate(Step s)
            {
                if (s is MeasurementStep)
                {
                    MeasurementStep measurementStep = s as MeasurementStep;

                    if (measurementStep.IsMultipoint)
                    {
                        return true;
                    }
                    else if (measurementStep.IsFluoroSpotEquivalentMeasurement == true)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (s is BasicCalculationStep)
                {
                    // Any basic calculation step satisfies the predicate, whatever its inputs.
                    return true;
                }
                else
                {
                    return false;
                }
            };

            bool? hasMeasurementAncestor = step.WalkToRootStep(predicate);

            // WalkToRootStep returns a nullable bool; a null result counts as false.
            return hasMeasurementAncestor.HasValue && hasMeasurementAncestor.Value;
        }

        /// <summary>
        /// Counts links from the step up to the root. A root step gives 0, and a step whose parent
        /// itself has a parent gives 2. A null step also gives 0, since the loop body never runs.
        /// </summary>
        public static int GetNumberOfAncestors(this Step step)
        {
            int parentCount = 0;
            Step current = step;
            while (current != null)
            {
                current = current.Parent;

                if (current != null)
                {
                    parentCount++;
                }
            }

            return parentCount;
        }

        public static bool IsResultFieldRelevant(this Step step)
        {
            // Step is relevant if it has more data than just result value
            if (step.ResultFields != null)
            {
                // Any field other than Value makes the step relevant, so an empty list or one
                // holding only Value yields false.
                return step.ResultFields.Where(f => f != ResultField.Value).Count() > 0;
            }

            return false;
        }

        /// <summary>
        /// Delegates to the data source step's check; a variable without a data source step is
        /// never relevant.
        /// </summary>
        public static bool IsResultFieldRelevant(this FormulaVariable variable)
        {
            // If data source is Main protocol and source step has more details than just value field. Thus user can choose another than Value.
            if (variable.DataSourceStep != null)
            {
                return variable.DataSourceStep.IsResultFieldRelevant();
            }

            return false;
        }

        #endregion

        #region  MeasurementStep

        /// <summary>
        /// The centisecond getters and setters below convert through ToCentiSeconds and
        /// FromCentiSeconds at the end of this class, so the conversion rule for these interval
        /// properties lives in those two helpers.
        /// </summary>
        public static int GetFilterIntervalCentiseconds(this MeasurementStep step)
        {
            return ToCentiSeconds(step.FilterInterval);
        }

        /// <summary>  Set filter interval. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetFilterIntervalCentiseconds(this MeasurementStep step, int interval)
        {
            step.FilterInterval = FromCentiSeconds(interval);
        }

        public static int GetKineticIntervalCentiseconds(this MeasurementStep step)
        {
            return ToCentiSeconds(step.KineticInterval);
        }

        /// <summary>  Set kinetic interval. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetKineticIntervalCentiseconds(this MeasurementStep step, int interval)
        {
            step.KineticInterval = FromCentiSeconds(interval);
        }

        /// <summary>
        /// Same conversion as the filter interval, applied to GroupInterval.
        /// </summary>
        public static int GetGroupIntervalCentiseconds(this MeasurementStep step)
        {
            return ToCentiSeconds(step.GroupInterval);
        }

        /// <summary>  Set group interval. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetGroupIntervalCentiseconds(this MeasurementStep step, int interval)
        {
            step.GroupInterval = FromCentiSeconds(interval);
        }

        /// <summary>
        /// Same conversion, applied to SamplingTime.
        /// </summary>
        public static int GetSamplingTimeCentiseconds(this MeasurementStep step)
        {
            return ToCentiSeconds(step.SamplingTime);
        }

        /// <summary>  Set sampling time. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetSamplingTimeCentiseconds(this MeasurementStep step, int interval)
        {
            step.SamplingTime = FromCentiSeconds(interval);
        }

        /// <summary>
        /// Same conversion, applied to LagTime.
        /// </summary>
        public static int GetLagTimeCentiseconds(this MeasurementStep step)
        {
            return ToCentiSeconds(step.LagTime);
        }

        /// <summary>  Set Lag time. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetLagTimeCentiseconds(this MeasurementStep step, int interval)
        {
            step.LagTime = FromCentiSeconds(interval);
        }

        /// <summary>
        /// Same conversion, applied to the luminescence Duration.
        /// </summary>
        public static int GetDurationCentiseconds(this MeasurementStep step)
        {
            return ToCentiSeconds(step.Duration);
        }

        /// <summary>  Set luminescence measurement duration. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetDurationCentiseconds(this MeasurementStep step, int interval)
        {
            step.Duration = FromCentiSeconds(interval);
        }

        /// <summary>
        /// Checks a time against FilterInterval. A null or non-positive interval imposes no limit
        /// and always yields true. Otherwise a time equal to the interval is still inside, and only
        /// a strictly longer time is outside: 1.5 s against a 1 s interval returns false.
        /// </summary>
        public static bool IsInsideFilterInterval(this MeasurementStep step, TimeSpan timeSpan)
        {
            if (step.FilterInterval != null && step.FilterInterval.Value.TotalMilliseconds > 0)
            {
                if (timeSpan > step.FilterInterval)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same check for a centisecond value converted with FromCentiSeconds, whose Value is read
        /// directly, so the conversion must return a non-null span. 150 centiseconds against a 1 s
        /// interval returns false.
        /// </summary>
        public static bool IsInsideFilterInterval(this MeasurementStep step, int centiseconds)
        {
            if (step.FilterInterval != null && step.FilterInterval.Value.TotalMilliseconds > 0)
            {
                if (FromCentiSeconds(centiseconds).Value > step.FilterInterval)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Mirrors the filter interval check against GroupInterval, with the same rules for null,
        /// zero and equal times.
        /// </summary>
        public static bool IsInsideGroupInterval(this MeasurementStep step, TimeSpan timeSpan)
        {
            if (step.GroupInterval != null && step.GroupInterval.Value.TotalMilliseconds > 0)
            {
                if (timeSpan > step.GroupInterval)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Centisecond variant of the group interval check, converted the same way as the filter
        /// variant.
        /// </summary>
        public static bool IsInsideGroupInterval(this MeasurementStep step, int centiseconds)
        {
            if (step.GroupInterval != null && step.GroupInterval.Value.TotalMilliseconds > 0)
            {
                if (FromCentiSeconds(centiseconds).Value > step.GroupInterval)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Mirrors the filter interval check against KineticInterval.
        /// </summary>
        public static bool IsInsideKineticInterval(this MeasurementStep step, TimeSpan timeSpan)
        {
            if (step.KineticInterval != null && step.KineticInterval.Value.TotalMilliseconds > 0)
            {
                if (timeSpan > step.KineticInterval)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Centisecond variant of the kinetic interval check.
        /// </summary>
        public static bool IsInsideKineticInterval(this MeasurementStep step, int centiseconds)
        {
            if (step.KineticInterval != null && step.KineticInterval.Value.TotalMilliseconds > 0)
            {
                if (FromCentiSeconds(centiseconds).Value > step.KineticInterval)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Kinetic means more than one kinetic read: a count of 1, 0 or null is not kinetic.
        /// </summary>
        public static bool IsKineticMeasurement(this MeasurementStep step)
        {
            if (step.KineticCount != null)
            {
                if (step.KineticCount.Value > 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only a group size of exactly 1 counts; null or any other size returns false.
        /// </summary>
        public static bool IsGroupSingleWell(this MeasurementStep step)
        {
            if (step.MeasureGroupSize != null)
            {
                if (step.MeasureGroupSize.Value == 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only fluorometric and TRF steps carry a Reading setting here; every other measurement
        /// type returns false.
        /// </summary>
        public static bool IsBottomReading(this MeasurementStep step)
        {
            FluorometricMeasurementStep fluoroStep = step as FluorometricMeasurementStep;
            if (fluoroStep != null)
            {
                if (fluoroStep.Reading == ReadingType.BelowPlate)
                {
                    return true;
                }
            }

            TRFMeasurementStep trfStep = step as TRFMeasurementStep;
            if (trfStep != null)
            {
                if (trfStep.Reading == ReadingType.BelowPlate)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Extracts one z-layer of the three-dimensional well point grid as a new 2D array, so
        /// changing the result does not change the step's grid. An index at or past the grid's
        /// depth throws ArgumentOutOfRangeException; grids built by the setters below have depth 1,
        /// so only index 0 works for them.
        /// </summary>
        public static bool[,] GetTwoDimensionalWellPointGrid(this MeasurementStep step, int zDimendionIndex = 0)
        {
            bool[,,] schema3D = step.WellPointGrid;

            if (schema3D.GetLength(2) <= zDimendionIndex)
            {
                throw new ArgumentOutOfRangeException("zDimendionIndex");
            }

            bool[,] result = new bool[schema3D.GetLength(0), schema3D.GetLength(1)];

            foreach (int i in Enumerable.Range(0, result.GetLength(0)))
            {
                foreach (int j in Enumerable.Range(0, result.GetLength(1)))
                {
                    result[i, j] = schema3D[i, j, zDimendionIndex];
                }
            }

            return result;
        }

        /// <summary>
        /// Projects the well points at the given z level to 2D points. The query is deferred, so it
        /// reads WellPoints when enumerated, not when called.
        /// </summary>
        public static IEnumerable<Point2D> GetWellPoints2D(this MeasurementStep step, int zDimendionIndex = 0)
        {
            IEnumerable<WellGridPoint> relevantWellGridPoints = step.WellPoints.Where(s => s.Z == zDimendionIndex);

            return relevantWellGridPoints.Select(p => new Point2D(p.X, p.Y));
        }

        /// <summary>
        /// Switches the step to a single-point read by clearing both multipoint flags and making
        /// the grid a single selected point.
        /// </summary>
        public static void SetSinglePointMeasurement(this MeasurementStep step)
        {
            step.IsMultipoint = false;
            step.IsFluoroSpotEquivalentMeasurement = false;

            bool[,,] current = step.WellPointGrid;

            // If 1D schema is just one flag and it is 'true' then all is already good
            if (current.GetLength(0) == 1 && current.GetLength(1) == 1 && current.GetLength(2) == 1 && current[0, 0, 0] == true)
            {
                return; 
            }

            // Any other grid, including a 1x1x1 grid holding false, is replaced by a new array.
            step.WellPointGrid = new bool[1, 1, 1] { { { true } } };
        }

        /// <summary>
        /// Wraps a 2D selection in a new grid of depth 1, copying element by element, so a 5x5
        /// input becomes a 5x5x1 grid. The multipoint flags are left unchanged here.
        /// </summary>
        public static void SetMultiPointMeasurementGrid(this MeasurementStep step, bool[,] grid)
        {
            int dimension1 = grid.GetLength(0);
            int dimension2 = grid.GetLength(1);
            bool[,,] new3D = new bool[dimension1, dimension2, 1]; 

            for (int i = 0; i < dimension1; i++)
            {
                for (int j = 0; j < dimension2; j++)
                {
                    new3D[i, j, 0] = grid[i, j]; 
                }
            }

            step.WellPointGrid = new3D;
        }

        /// <summary>
        /// Builds a square grid with wellDiameterPointCount points per side. setAllSelected takes
        /// priority over setOrigoSelected; with neither, every point starts unselected because a
        /// new bool array is all false.
        /// </summary>
        public static void SetMultiPointMeasurementGrid(this MeasurementStep step, int wellDiameterPointCount, bool setAllSelected = false, bool setOrigoSelected = false)
        {
            bool[,] schema;

            if (setAllSelected)
            {
                schema = CommonHelpers.CreateAllPointsInsideWellSelected(wellDiameterPointCount);
            }
            else if (setOrigoSelected)
            {
                schema = CommonHelpers.CreateInsideWellOrigoSelected(wellDiameterPointCount);
            }
            else
            {
                schema = new bool[wellDiameterPointCount, wellDiameterPointCount];
            }

            SetMultiPointMeasurementGrid(step, schema);
        }

        /// <summary>
        /// Fills two lists per step type. Photometric types fill only excitation. Fluorometric and
        /// TRF multi-wavelength steps fill both as index-aligned lists with one entry per pair. A
        /// luminometric filter step fills only emission, and only when Normal is false. Any other
        /// type, or a null source collection, leaves both lists empty.
        /// </summary>
        public static void GetWavelengths(this MeasurementStep step, out List<int> emissionWavelengths, out List<int> excitationWavelengths)
        {
            emissionWavelengths = new List<int>();
            excitationWavelengths = new List<int>();

            switch (step.Type)
            {
                case StepType.PhotometricFilter:
                    // Direct casts throw InvalidCastException if a step's Type does not match its
                    // class.
                    PhotometricFilterMeasurementStep photoFilter = (PhotometricFilterMeasurementStep)step;
                    // Filter wavelengths keep the list's order, and a null filter list yields an
                    // empty excitation list.
                    excitationWavelengths = photoFilter.Filters != null ? photoFilter.Filters.Select(x => x.Wavelength).ToList() : new List<int>();
                    break;
                case StepType.PhotometricMultiWavelength:
                case StepType.Photometric:
                    PhotometricMultiWavelengthMeasurementStep photoMulti = (PhotometricMultiWavelengthMeasurementStep)step;
                    // Photometric and multi-wavelength photometric steps share one class here;
                    // their wavelengths come out sorted ascending.
                    excitationWavelengths = photoMulti.Wavelengths != null ? photoMulti.Wavelengths.OrderBy(o => o.Wavelength).Select(x => x.Wavelength).ToList() : new List<int>();
                    break;
                case StepType.FluorometricMultiWavelength:
                    FluorometricMultiWLMeasurementStep fluoMulti = (FluorometricMultiWLMeasurementStep)step;
                    if (fluoMulti.Wavelengths != null)
                    {
                        emissionWavelengths = fluoMulti.Wavelengths.Select(x => x.EmissionWavelength).ToList();
                        excitationWavelengths = fluoMulti.Wavelengths.Select(x => x.ExcitationWavelength).ToList();
                    }
                    break;
                case StepType.TRFMultiWavelength:
                    TRFMultiWLMeasurementStep trfMulti = (TRFMultiWLMeasurementStep)step;
                    if (trfMulti.Wavelengths != null)
                    {
                        emissionWavelengths = trfMulti.Wavelengths.Select(x => x.EmissionWavelength).ToList();
                        excitationWavelengths = trfMulti.Wavelengths.Select(x => x.ExcitationWavelength).ToList();
                    }
                    break;
                case StepType.LuminometricFilter:
                    LuminometricMeasurementStep lumi = (LuminometricMeasurementStep)step; 
                    // A Normal luminescence step reports no wavelengths, even if Filters is
                    // populated.
                    if (!lumi.Normal)
                    {
                        if (lumi.Filters != null)
                        {
                            emissionWavelengths = lumi.Filters.Select(x => x.Wavelength).ToList();
                        }
                    }
                    break;
            }
        }

        #endregion

        #region KineticLoopStep

        /// <summary>
        /// Only a KineticLoopStep with a positive TotalDuration counts as time limited; any other
        /// step type returns false.
        /// </summary>
        public static bool IsTimeLimitedLoop(this Step step)
        {
            KineticLoopStep klstep = step as KineticLoopStep;

            if (klstep != null)
            {
                if (klstep.TotalDuration != null)
                {
                    if (klstep.TotalDuration.Value.TotalMilliseconds > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Iteration interval uses the shared ToCentiSeconds conversion.
        /// </summary>
        public static int GetIterationIntervalCentiseconds(this KineticLoopStep step)
        {
            return ToCentiSeconds(step.IterationInterval);
        }

        /// <summary>  Set iteration interval. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetIterationIntervalCentiseconds(this KineticLoopStep step, int interval)
        {
            step.IterationInterval = FromCentiSeconds(interval);
        }

        /// <summary>
        /// Unlike the other getters, this converts directly. It divides milliseconds by 10 and
        /// rounds to nearest with ties to even, so 1234 ms gives 123 and 125 ms gives 12. A null
        /// duration gives 0.
        /// </summary>
        public static int GetTotalDurationCentiseconds(this KineticLoopStep step)
        {
            if (step.TotalDuration == null)
            {
                return 0;
            }

            return Convert.ToInt32(step.TotalDuration.Value.TotalMilliseconds / 10);
        }

        /// <summary>  Set iteration interval. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetTotalDurationCentiseconds(this KineticLoopStep step, int interval)
        {
            step.TotalDuration = FromCentiSeconds(interval);
        }

        public static int GetShakeOnTimeCentiseconds(this KineticLoopStep step)
        {
            return ToCentiSeconds(step.ShakeOnTime);
        }

        /// <summary>  Set iteration interval. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetShakeOnTimeCentiseconds(this KineticLoopStep step, int interval)
        {
            step.ShakeOnTime = FromCentiSeconds(interval);
        }

        public static int GetShakeOffTimeCentiseconds(this KineticLoopStep step)
        {
            return ToCentiSeconds(step.ShakeOffTime);
        }

        /// <summary>  Set iteration interval. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetShakeOffTimeCentiseconds(this KineticLoopStep step, int interval)
        {
            step.ShakeOffTime = FromCentiSeconds(interval);
        }

        /// <summary>
        /// A missing shake frequency reads as 0 rpm.
        /// </summary>
        public static int GetShakeSpeedRpm(this KineticLoopStep step)
        {
            int rpm = 0;
            if (step.ShakeFrequency != null)
            {
                rpm = step.ShakeFrequency.Value;
            }

            return rpm;
        }

        /// <summary>
        /// The setter always stores a value, so it cannot clear the frequency back to null.
        /// </summary>
        public static void SetShakeSpeedRpm(this KineticLoopStep step, int rpm)
        {
            step.ShakeFrequency = rpm;
        }

        public static bool IsMeasurementStepAmountAllowed(this KineticLoopStep step, Session session, uint limit)
        {
            bool isAllowed = false;

            List<Step> childSteps = new List<Step>();

            session.Protocol.GetChildren(step, childSteps, true, true, false);

            // Counts only collected steps that report as measurement steps; the comparison against
            // limit below is strict, so a count equal to limit leaves the result false.
            int measurementCount = childSteps.Where(x => x.IsMeasurementStep()).Count();

            if (measurementCount > limit)
            {
                isAllowed = true;
            }

            return isAllowed;
        }

        #endregion

        #region ShakeStep

        /// <summary>
        /// Shake step times use the same shared centisecond conversion as the measurement step
        /// times.
        /// </summary>
        public static int GetShakeDurationCentiseconds(this ShakeStep step)
        {
            return ToCentiSeconds(step.ShakeDuration);
        }

        /// <summary>  Set shake duration. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetShakeDurationCentiseconds(this ShakeStep step, int interval)
        {
            step.ShakeDuration = FromCentiSeconds(interval);
        }

        public static int GetOnTimeCentiseconds(this ShakeStep step)
        {
            return ToCentiSeconds(step.OnTime);
        }

        /// <summary>  Set shake on time. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetOnTimeCentiseconds(this ShakeStep step, int interval)
        {
            step.OnTime = FromCentiSeconds(interval);
        }

        public static int GetOffTimeCentiseconds(this ShakeStep step)
        {
            return ToCentiSeconds(step.OffTime);
        }

        /// <summary>  Set shake off time. Centiseconds is the accuracy of interval.
        /// </summary>
        public static void SetOffTimeCentiseconds(this ShakeStep step, int interval)
        {
            step.OffTime = FromCentiSeconds(interval);
        }

        /// <summary>
        /// Same null-to-zero rule as the kinetic loop variant, reading Frequency.
        /// </summary>
        public static int GetShakeSpeedRpm(this ShakeStep step)
        {
            int rpm = 0;
            if (step.Frequency != null)
            {
                rpm = step.Frequency.Value;
            }

            return rpm;
        }

        public static void SetShakeSpeedRpm(this ShakeStep step, int rpm)
        {
            step.Frequency = rpm;
        }

        #endregion

        #region Tip positions

        /// <summary>
        /// A step tip position is valid when the instrument reports the same position or, if
        /// acceptDefaults is set, that position's default variant. Left against left_default is
        /// valid only with acceptDefaults, and left against middle is never valid. Step positions
        /// other than left, middle and right always give false.
        /// </summary>
        public static bool IsValid(this DispenserTipPosition positionInStep, InstrumentTipPosition positionInInstrument, bool acceptDefaults = true)
        {
            if (positionInStep == DispenserTipPosition.left)
            {
                if (positionInInstrument == InstrumentTipPosition.left)
                {
                    return true;
                }

                if (acceptDefaults == true && positionInInstrument == InstrumentTipPosition.left_default)
                {
                    return true;
                }
            }

            if (positionInStep == DispenserTipPosition.middle)
            {
                if (positionInInstrument == InstrumentTipPosition.middle)
                {
                    return true;
                }

                if (acceptDefaults == true && positionInInstrument == InstrumentTipPosition.middle_default)
                {
                    return true;
                }
            }

            if (positionInStep == DispenserTipPosition.right)
            {
                if (positionInInstrument == InstrumentTipPosition.right)
                {
                    return true;
                }

                if (acceptDefaults == true && positionInInstrument == InstrumentTipPosition.right_default)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Filters

        /// <summary>
        /// Compares <see cref="LuminometricFilter"/> with <see cref="Filter"/> to decide if they can be used together
        /// </summary>
        public static bool IsCorresponding(this LuminometricFilter filter, Filter instrumentFilter)
        {
            // A zero bandwidth on the step filter also matches an instrument filter with no
            // bandwidth; otherwise bandwidths must be equal, so a nonzero step bandwidth never
            // matches a null one. Position and wavelength must match exactly.
            bool bandwidthMatch = (filter.Bandwidth == instrumentFilter.Bandwidth) || (filter.Bandwidth == 0 && instrumentFilter.Bandwidth == null);
            return filter.FilterPosition == instrumentFilter.Position && filter.Wavelength == instrumentFilter.Wavelength && bandwidthMatch;
        }

        /// <summary>
        /// Compares <see cref="LuminometricFilter"/> with <see cref="FilterPair"/> to decide if they can be used together
        /// </summary>
        public static bool IsCorresponding(this LuminometricFilter filter, FilterPair instrumentFilter)
        {
            // Lumi readers don't have Excitation filters 
            return filter.FilterPosition == instrumentFilter.EmissionPosition && filter.Wavelength == instrumentFilter.EmissionWavelength &&
                instrumentFilter.ExcitationPosition == 0 && instrumentFilter.ExcitationWavelength == 0;
        }

        /// <summary>
        /// Compares <see cref="AlphaFilter"/> with <see cref="Filter"/> to decide if they can be used together
        /// </summary>
        public static bool IsCorresponding(this AlphaFilter filter, Filter instrumentFilter)
        {
            // Same matching rule as for luminometric filters, including the zero-bandwidth case.
            bool bandwidthMatch = (filter.Bandwidth == instrumentFilter.Bandwidth) || (filter.Bandwidth == 0 && instrumentFilter.Bandwidth == null);
            return filter.FilterPosition == instrumentFilter.Position && filter.Wavelength == instrumentFilter.Wavelength && bandwidthMatch;
        }

        /// <summary>
        /// Compares <see cref="TRFFilter"/> with <see cref="Filter"/> to decide if they can be used together
        /// </summary>
        public static bool IsCorresponding(this TRFFilter filter, Filter instrumentFilter)
        {
            // Same matching rule as for luminometric filters, including the zero-bandwidth case.
            bool bandwidthMatch = (filter.Bandwidth == instrumentFilter.Bandwidth) || (filter.Bandwidth == 0 && instrumentFilter.Bandwidth == null);
            return filter.FilterPosition == instrumentFilter.Position && filter.Wavelength == instrumentFilter.Wavelength && bandwidthMatch;
        }

        /// <summary>
        /// Compares <see cref="PhotometricFilter"/> with <see cref="Filter"/> to decide if they can be used together
        /// </summary>
        public static bool IsCorresponding(this PhotometricFilter filter, Filter instrumentFilter)
        {
            // Photometric filters ignore bandwidth and match on position and wavelength alone.
            return filter.FilterPosition == instrumentFilter.Position && filter.Wavelength == instrumentFilter.Wavelength;
        }

        /// <summary>
        /// Compares <see cref="FluorometricFilterPair"/> with <see cref="FilterPair"/> to decide if they can be used together
        /// </summary>
        public static bool IsCorresponding(this FluorometricFilterPair filter, FilterPair instrumentFilter)
        {
            // Some bug in IMDK, Gemini might report ex and em filters inverted. But when used in IM reported filters are valid. 
            return (filter.ExcitationPosition == instrumentFilter.ExcitationPosition && filter.ExcitationWavelength == instrumentFilter.ExcitationWavelength &&
                filter.EmissionPosition == instrumentFilter.EmissionPosition && filter.EmissionWavelength == instrumentFilter.EmissionWavelength &&
                filter.ScalingFactorNormal == instrumentFilter.ScalingFactorNormal && filter.ScalingFactorSmall == instrumentFilter.ScalingFactorSmall);
        }

        #endregion

        #region ResultUnit

        /// <summary>
        /// NotSet and NoUnit both render as an empty string. Any unit without a case throws
        /// NotImplementedException, so each new ResultUnit value needs an entry here before it is
        /// formatted.
        /// </summary>
        public static string GetString(this ResultUnit unit)
        {
            switch(unit)
            {
                case ResultUnit.NotSet:
                case ResultUnit.NoUnit:
                    return string.Empty;
                case ResultUnit.Abs:
                    return "Abs";
                case ResultUnit.OD:
                    return "OD";
                case ResultUnit.Percent:
                    return "%";
                case ResultUnit.RLU:
                    return "RLU";
                case ResultUnit.RFU:
                    return "RFU";
                case ResultUnit.Alpha:
                    return "Alpha";
                default:
                    throw new NotImplementedException("Unknown result unit");
            }
        }

        #endregion
        #region FormulaVariable

        /// <summary>
        /// Only per-plate variable declarations and CalculationImplKTimesRequirements steps have
        /// name rules. A null or empty name is invalid, and any other step type throws
        /// NotImplementedException.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Invoked from controls programmatically. No validation for dataSourceStep is needed.")]
        public static bool HasValidName(this FormulaVariable variable, StepType resultStepType)
        {
            if (resultStepType == StepType.DeclareVariablePerPlate || resultStepType == StepType.CalculationImplKTimesRequirements)
            {
                return !string.IsNullOrEmpty(variable.Name) && GetNameRegex(variable, resultStepType).IsMatch(variable.Name);
            }

            throw new NotImplementedException(string.Format("Name regex not implemented for step {0}", resultStepType));
        }

        /// <summary>
        /// Returns a new Regex on each call. For CalculationImplKTimesRequirements a name is one or
        /// more ASCII letters, digits or underscores, so 1_a is accepted. For per-plate variables a
        /// name may start with digits but must then have a Unicode letter, followed by letters,
        /// decimal digits or underscores: 2x_1 and Ä1 match, while _x, 1_a and 12 do not.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Invoked from controls programmatically. No validation for dataSourceStep is needed.")]
        public static Regex GetNameRegex(this FormulaVariable variable, StepType resultStepType)
        {
            if (resultStepType == StepType.CalculationImplKTimesRequirements)
            {
                return new Regex(@"^[a-zA-Z0-9_]+$");
            }

            if (resultStepType == StepType.DeclareVariablePerPlate)
            {
                return new Regex(@"^\d*[\p{L}][\p{L}\p{Nd}_]*$");
            }

            throw new NotImplementedException(string.Format("Name regex not implemented for step {0}", resultStepType));
        }

        #endregion

        /// <summary>
        /// Find out is this step supported with the current instrument.
        /// </summary>
        public static bool Validate(this MeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            // Each case passes an as cast, and C# picks the overload at compile time from the
            // cast's static type, so each case reaches the most specific shown overload accepting
            // that type. Step types not listed throw ArgumentOutOfRangeException.
            switch (step.Type)
            {
                case StepType.FluorometricMultiWavelength:
                    return Validate((step as FluorometricMultiWLMeasurementStep), methods, technologies);
                case StepType.FluorometricSpectrum:
                    return Validate((step as FluorometricSpectrumMeasurementStep), methods, technologies);
                case StepType.FluorometricFilter:
                    return Validate((step as FluorometricFilterMeasurementStep), methods, technologies);
                case StepType.LuminometricFilter:
                    return Validate((step as LuminometricMeasurementStep), methods, technologies);
                case StepType.LuminometricSpectrum:
                    return Validate((step as LuminometricSpectrumMeasurementStep), methods, technologies);
                case StepType.PhotometricFilter:
                    return Validate((step as PhotometricFilterMeasurementStep), methods, technologies);
                case StepType.PhotometricMultiWavelength:
                    return Validate((step as PhotometricMultiWavelengthMeasurementStep), methods, technologies);
                case StepType.PhotometricSpectrum:
                    return Validate((step as PhotometricSpectrumMeasurementStep), methods, technologies);
                case StepType.TRFMultiWavelength:
                    return Validate((step as TRFMultiWLMeasurementStep), methods, technologies);
                case StepType.TRFSpectrum:
                    return Validate((step as TRFSpectrumMeasurementStep), methods, technologies);
                case StepType.TRFFilter:
                    return Validate((step as TRFFilterMeasurementStep), methods, technologies);
                case StepType.AlphaFilter:
                    return Validate((step as AlphaFilterMeasurementStep), methods, technologies);
            }

            throw new ArgumentOutOfRangeException("Unknown step type");
        }

        /// <summary>
        /// Requires both fluorometric filter and monitor technologies, then checks the method for
        /// the read side: above the plate needs Fluorometry, below needs BottomReading. Any other
        /// Reading value, or missing technologies, yields false.
        /// </summary>
        public static bool Validate(FluorometricMeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            if (technologies.HasFlag(MeasurementTechnologyTypes.FluorometricFilter) && technologies.HasFlag(MeasurementTechnologyTypes.MonitorMeasurements))
            {
                if (step.Reading == ReadingType.AbovePlate)
                {
                    return methods.HasFlag(MeasurementMethods.Fluorometry);
                }
                if (step.Reading == ReadingType.BelowPlate)
                {
                    return methods.HasFlag(MeasurementMethods.BottomReading);
                }
            }
            return false;
        }

        /// <summary>
        /// The filter variant needs all four flags, two technologies plus both the Fluorometry and
        /// BottomReading methods, whichever side the step reads from.
        /// </summary>
        public static bool Validate(FluorometricFilterMeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            return technologies.HasFlag(MeasurementTechnologyTypes.GeminiFilter) && technologies.HasFlag(MeasurementTechnologyTypes.HighPrecisionMeasurements)
                && methods.HasFlag(MeasurementMethods.Fluorometry) && methods.HasFlag(MeasurementMethods.BottomReading);
        }

        /// <summary>
        /// TRF counterpart of the fluorometric check: above the plate needs DEFIA, below needs
        /// BottomReadingDEFIA, and any other reading yields false.
        /// </summary>
        public static bool Validate(TRFMeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            if (technologies.HasFlag(MeasurementTechnologyTypes.TRFFilter) && technologies.HasFlag(MeasurementTechnologyTypes.MonitorTRFMeasurements))
            {
                if (step.Reading == ReadingType.AbovePlate)
                {
                    return methods.HasFlag(MeasurementMethods.DEFIA);
                }
                if (step.Reading == ReadingType.BelowPlate)
                {
                    return methods.HasFlag(MeasurementMethods.BottomReadingDEFIA);
                }
            }
            return false;
        }

        /// <summary>
        /// Needs both TRF filter technologies and the FilterDEFIA method, whatever the read side.
        /// </summary>
        public static bool Validate(TRFFilterMeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            return technologies.HasFlag(MeasurementTechnologyTypes.TRFGeminiFilter) && technologies.HasFlag(MeasurementTechnologyTypes.TRFHighPrecisionMeasurements)
                && methods.HasFlag(MeasurementMethods.FilterDEFIA);
        }

        public static bool Validate(PhotometricSpectrumMeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            return technologies.HasFlag(MeasurementTechnologyTypes.PhotometricSpectrum) && methods.HasFlag(MeasurementMethods.Absorbance);
        }

        /// <summary>
        /// Spectrum and multi-wavelength photometric steps both rest on the PhotometricSpectrum
        /// technology plus Absorbance.
        /// </summary>
        public static bool Validate(PhotometricMultiWavelengthMeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            return technologies.HasFlag(MeasurementTechnologyTypes.PhotometricSpectrum) && methods.HasFlag(MeasurementMethods.Absorbance);
        }

        public static bool Validate(PhotometricFilterMeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            return technologies.HasFlag((MeasurementTechnologyTypes.PhotometricFilter)) && methods.HasFlag(MeasurementMethods.Absorbance);
        }

        public static bool Validate(LuminometricSpectrumMeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            return technologies.HasFlag(MeasurementTechnologyTypes.LuminometricSpectrum) && methods.HasFlag(MeasurementMethods.MonochromatorBasedLuminescence);
        }

        public static bool Validate(LuminometricMeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            return technologies.HasFlag(MeasurementTechnologyTypes.LuminometricFilter) && methods.HasFlag(MeasurementMethods.FilterLuminescence);
        }

        public static bool Validate(AlphaFilterMeasurementStep step, MeasurementMethods methods, MeasurementTechnologyTypes technologies)
        {
            return technologies.HasFlag(MeasurementTechnologyTypes.RnDILMasteringEnvision) && methods.HasFlag(MeasurementMethods.RnDILMasteringEnvision);
        }

        #region Wavelenghts

        /// <summary>
        /// Returns a new list sorted by filter position; the step's own list keeps its order.
        /// </summary>
        public static IList<AlphaFilter> GetFilters(this AlphaFilterMeasurementStep step)
        {
            return step.Filters.OrderBy(p => p.FilterPosition).ToList();
        }

        public static IList<LuminometricFilter> GetFilters(this LuminometricMeasurementStep step)
        {
            return step.Filters.OrderBy(p => p.FilterPosition).ToList();
        }

        /// <summary>
        /// Sorts by emission filter position only when the first pair has an emission filter, so
        /// every pair must have one when the first does. Otherwise, and for an empty list, the
        /// step's own list instance is returned, and changes to the result change the step.
        /// </summary>
        public static IList<TRFFilterPair> GetFilters(this TRFFilterMeasurementStep step)
        {
            if (step.Filters.Count > 0 && step.Filters.First().EmissionFilter != null)
            {
                return step.Filters.OrderBy(p => p.EmissionFilter.FilterPosition).ToList();
            }
            return step.Filters;
        }

        public static IList<PhotometricFilter> GetFilters(this PhotometricFilterMeasurementStep step)
        {
            return step.Filters.OrderBy(p => p.FilterPosition).ToList();
        }

        /// <summary>
        /// Deferred ordering by excitation, then emission wavelength; the source is read on
        /// enumeration.
        /// </summary>
        public static IEnumerable<FluorometricWavelengthPair> GetWavelengths(this FluorometricMultiWLMeasurementStep step)
        {
            return step.Wavelengths.OrderBy(w => w.ExcitationWavelength).ThenBy(w => w.EmissionWavelength);
        }

        /// <summary>
        /// Drops pairs with a zero excitation or emission position, then orders by excitation
        /// position. The second OrderBy replaces the first as the primary key, but LINQ ordering is
        /// stable, so pairs with equal excitation positions stay in emission order. An empty list
        /// is returned as the step's own instance.
        /// </summary>
        public static IList<FluorometricFilterPair> GetFilters(this FluorometricFilterMeasurementStep step)
        {
            if (step.Filters.Count > 0)
            {
                return step.Filters.Where(x => x.ExcitationPosition != 0 && x.EmissionPosition != 0).OrderBy(p => p.EmissionPosition).OrderBy(p => p.ExcitationPosition).ToList();
            }
            return step.Filters;
        }

        public static IEnumerable<LuminometricWavelength> GetWavelengths(this LuminometricMeasurementStep step)
        {
            return step.Wavelengths.OrderBy(w => w.Wavelength);
        }

        public static IEnumerable<PhotometricWavelength> GetWavelengths(this PhotometricMultiWavelengthMeasurementStep step)
        {
            return step.Wavelengths.OrderBy(w => w.Wavelength);
        }

        public static IEnumerable<TRFWavelengthPair> GetWavelengths(this TRFMultiWLMeasurementStep step)
        {
            return step.Wavelengths.OrderBy(w => w.ExcitationWavelength).ThenBy(w => w.EmissionWavelength);
        }

        #endregion

        /// <summary>
        /// Maps a step tip position to the AscentDispenserTipPosition value named in each case;
        /// positions without a case become undefined.
        /// </summary>
        public static AscentDispenserTipPosition ConvertDispenserTipPositionToAscent(DispenserTipPosition tipPosition)
		{
            switch (tipPosition)
            {
                case DispenserTipPosition.left:
                    return AscentDispenserTipPosition.left;
                case DispenserTipPosition.middle:
                    return AscentDispenserTipPosition.right;
                case DispenserTipPosition.right:
                    return AscentDispenserTipPosition.middle;
                default:
                    return AscentDispenserTipPosition.undefined;
            }
        }

        /// <summary>
        /// More than one wavelength counts as multi-wavelength. It relies on
        /// GetNumberOfWavelengths, so it throws for the same unlisted step types.
        /// </summary>
        public static bool IsMultiWavelength(this MeasurementStep step)
        {
            return step.GetNumberOfWavelengths() > 1;
        }

        /// <summary>
        /// Dispatches on Type to the per-type counters below. Photometric shares the
        /// multi-wavelength counter, and unlisted types throw ArgumentOutOfRangeException.
        /// </summary>
        public static int GetNumberOfWavelengths(this MeasurementStep step)
        {
            switch (step.Type)
            {
                case StepType.FluorometricMultiWavelength:
                    return GetNumberOfFluoroMultiWavelengths(step as FluorometricMultiWLMeasurementStep);
                case StepType.FluorometricSpectrum:
                    return GetNumberOfFluoroSpectrumWavelengths(step as FluorometricSpectrumMeasurementStep);
                case StepType.FluorometricFilter:
                    return GetNumberOfFluoroFilterWavelengths(step as FluorometricFilterMeasurementStep);
                case StepType.LuminometricFilter:
                    return GetNumberOfLuminometricWavelengths(step as LuminometricMeasurementStep);
                case StepType.LuminometricSpectrum:
                    return GetNumberOfLuminometricSpectrumWavelengths(step as LuminometricSpectrumMeasurementStep);
                case StepType.PhotometricFilter:
                    return GetNumberOfPhotometricFilterWavelengths(step as PhotometricFilterMeasurementStep);
                case StepType.PhotometricMultiWavelength:
                case StepType.Photometric:
                    return GetNumberOfPhotometricMultiWavelengths(step as PhotometricMultiWavelengthMeasurementStep);
                case StepType.PhotometricSpectrum:
                    return GetNumberOfPhotometricSpectrumWavelengths(step as PhotometricSpectrumMeasurementStep);
                case StepType.TRFMultiWavelength:
                    return GetNumberOfTRFMultiWavelengths(step as TRFMultiWLMeasurementStep);
                case StepType.TRFSpectrum:
                    return GetNumberOfTRFSpectrumWavelengths(step as TRFSpectrumMeasurementStep);
                case StepType.TRFFilter:
                    return GetNumberOfTRFFilterWavelengths(step as TRFFilterMeasurementStep);
                case StepType.AlphaFilter:
                    return GetNumberOfAlphaFilterWavelengths(step as AlphaFilterMeasurementStep);
            }

            throw new ArgumentOutOfRangeException("Unknown step type");
        }

        private static int GetNumberOfFluoroMultiWavelengths(FluorometricMultiWLMeasurementStep step)
        {
            return step.Wavelengths.Count;
        }

        /// <summary>
        /// Counts only pairs with both positions set, the same filter GetFilters applies, so the
        /// count matches the list that method returns.
        /// </summary>
        private static int GetNumberOfFluoroFilterWavelengths(FluorometricFilterMeasurementStep step)
        {
            if (step.Filters != null)
            {
                return step.Filters.Where(x => x.EmissionPosition != 0 && x.ExcitationPosition != 0).ToList().Count;
            }

            return 0;
        }

        /// <summary>
        /// Counts whole steps between start and end with integer division: 400 to 700 nm in 10 nm
        /// steps gives 30, and 400 to 705 also gives 30. A missing bound or step size gives 0.
        /// </summary>
        private static int GetNumberOfFluoroSpectrumWavelengths(FluorometricSpectrumMeasurementStep step)
        {
            int numberOfWavelengths = 0;

            if (step.StartWavelength != null && step.EndWavelength != null && step.StepSize != null)
            {
                numberOfWavelengths = (Convert.ToInt32(step.EndWavelength) - Convert.ToInt32(step.StartWavelength)) / (Convert.ToInt32(step.StepSize));
            }

            return numberOfWavelengths;
        }

        /// <summary>
        /// A Normal luminescence read counts as one wavelength. Otherwise filters take priority
        /// over wavelengths, and a step with neither gives 0.
        /// </summary>
        private static int GetNumberOfLuminometricWavelengths(LuminometricMeasurementStep step)
        {
            int numberOfWavelengths = 0;

            if (step.Normal == false)
            {
                if (step.Filters != null && step.Filters.Count > 0)
                {
                    numberOfWavelengths = step.Filters.Count;
                }
                else if (step.Wavelengths != null && step.Wavelengths.Count > 0)
                {
                    numberOfWavelengths = step.Wavelengths.Count;
                }
            }
            else
            {
                numberOfWavelengths = 1;
            }

            return numberOfWavelengths;
        }

        /// <summary>
        /// Divides the span by the step size with integer division; 300 to 600 in steps of 5 gives
        /// 60.
        /// </summary>
        private static int GetNumberOfLuminometricSpectrumWavelengths(LuminometricSpectrumMeasurementStep step)
        {
            return (step.EndWavelength - step.StartWavelength) / step.StepSize;
        }

        /// <summary>
        /// A null filter list counts as zero wavelengths.
        /// </summary>
        private static int GetNumberOfPhotometricFilterWavelengths(PhotometricFilterMeasurementStep step)
        {
            if (step.Filters != null)
            {
                return step.Filters.Count;
            }

            return 0;
        }

        private static int GetNumberOfPhotometricMultiWavelengths(PhotometricMultiWavelengthMeasurementStep step)
        {
            return step.Wavelengths.Count;
        }

        /// <summary>
        /// Same calculation and null handling as the fluorometric spectrum count.
        /// </summary>
        private static int GetNumberOfPhotometricSpectrumWavelengths(PhotometricSpectrumMeasurementStep step)
        {
            int numberOfWavelengths = 0;

            if (step.StartWavelength != null && step.EndWavelength != null && step.StepSize != null)
            {
                numberOfWavelengths = (Convert.ToInt32(step.EndWavelength) - Convert.ToInt32(step.StartWavelength)) / (Convert.ToInt32(step.StepSize));
            }

            return numberOfWavelengths;
        }

        private static int GetNumberOfTRFMultiWavelengths(TRFMultiWLMeasurementStep step)
        {
            return step.Wavelengths.Count;
        }

        /// <summary>
        /// Same calculation and null handling as the fluorometric spectrum count.
        /// </summary>
        private static int GetNumberOfTRFSpectrumWavelengths(TRFSpectrumMeasurementStep step)
        {
            int numberOfWavelengths = 0;

            if (step.StartWavelength != null && step.EndWavelength != null && step.StepSize != null)
            {
                numberOfWavelengths = (Convert.ToInt32(step.EndWavelength) - Convert.ToInt32(step.StartWavelength)) / (Convert.ToInt32(step.StepSize));
            }

            return numberOfWavelengths;
        }

        private static int GetNumberOfTRFFilterWavelengths(TRFFilterMeasurementStep step)
        {
            if (step.Filters != null)
            {
                return step.Filters.Count;
            }

            return 0;
        }

        private static int GetNumberOfAlphaFilterWavelengths(AlphaFilterMeasurementStep step)
        {
            if (step.Filters != null)
            {
                return step.Filters.Count;
            }

            return 0;
        }

        #region Duration/time

        /// <summary>
        /// All centisecond getters except GetTotalDurationCentiseconds go through here, passing 10
        /// as the helper's second argument.
        /// </summary>
        private static int ToCentiSeconds(TimeSpan? span)
        {
            return CommonHelpers.ToCentiSeconds(span, 10);
        }

        /// <summary>
        /// Offsets PlatformCommonConst.DATETIME_MIN by the given centiseconds at ten milliseconds
        /// each, so 250 gives DATETIME_MIN plus 2.5 seconds.
        /// </summary>
        private static DateTime? DateTimeFromCentiSeconds(int centiseconds)
        {
            return PlatformCommonConst.DATETIME_MIN.AddMilliseconds(centiseconds * 10);
        }

        /// <summary>
        /// Every centisecond setter and the int overloads of the interval checks convert through
        /// this helper.
        /// </summary>
        private static TimeSpan? FromCentiSeconds(int centiseconds)
        {
            return CommonHelpers.FromCentiSeconds(centiseconds);
        }

        #endregion
    }
}
