using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Provides extension methods for <see cref="Protocol"/> class.
    /// </summary>
    public static class ProtocolExtensionMethods
    {
        /// <summary>
        /// Adds <see cref="PLCMeasurementStep"/> steps.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="creator">The creator.</param>
        /// <returns>PLC Measurement Step added</returns>
        public static bool AddPlcMeasurementSteps(this Protocol protocol, IDomainStepCreator creator)
        {
            // Throw away old steps first
            protocol.RemovePLCSteps();

            // Find the anchors for the PLC measurement steps
            var plcMeasurementAnchorSteps = protocol.GetPlcStepAnchors();

            // This is dereferenced without a null check, so the protocol must still have at least
            // one step after the PLC steps are removed.
            var lastProtocolStep = protocol.GetLastProtocolStep();

            bool addLastPlcStep = true;
            // This decision uses the protocol after the old PLC steps are removed and before any
            // new ones are added.
            if (lastProtocolStep.Type == StepType.BracketLoopRight)
            {
                addLastPlcStep = false;
            }
            // For each anchor, add a PLC Measurement step before the anchor step
            foreach (var plcMeasurementAnchor in plcMeasurementAnchorSteps)
            {
                var plcMeasurementStep = creator.CreateProtocolStep(StepType.PLCMeasurement);

                // The new step is placed in ProtocolSteps first and then repositioned before the
                // anchor, under the anchor's parent.
                protocol.ProtocolSteps.Add(plcMeasurementStep);
                
                protocol.MoveBefore(plcMeasurementStep, plcMeasurementAnchor.Parent, plcMeasurementAnchor);
            }

            // Add one more PLC Measurement step to the protocol.
            if (addLastPlcStep)
            {
                var plcMeasurementStep = creator.CreateProtocolStep(StepType.PLCMeasurement);

                // Added with no parent and no anchor, unlike the anchored steps above.
                protocol.AddStep(plcMeasurementStep, null, null);
            }
            // Always true; no path returns false.
            return true;
        }

        /// <summary>
        /// Determines whether the protocol has measurement steps that require Path Lenght Correction.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>
        ///   <c>true</c> if the protocol is a PLC measurement; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsPlcMeasurement(this Protocol protocol)
        {
            return protocol.ProtocolSteps.Where(s => s is PhotometricMeasurementStep)
                                         .Select(s => s as PhotometricMeasurementStep)
                                         .Any(p => p.PathLenghtCorrection);
        }

        /// <summary>
        /// Determines whether the protocol has filter steps with Normal beamtype delected. Normal beamtype does not need PLC measurement.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>
        ///   <c>true</c> if a filter step has the Normal beamtype selected; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNormalBeamSelected(this Protocol protocol)
        {
            // Steps are selected by Type and then cast, so every step of this Type must be a
            // FluorometricFilterMeasurementStep, or reading Beam on the null cast throws.
            return protocol.ProtocolSteps.Where(s => s.Type == StepType.FluorometricFilterMeasurement)
                                         .Select(s => s as FluorometricFilterMeasurementStep)
                                         .Any(p => p.Beam == BeamType.Normal);
        }

        /// <summary>
        /// Searches the nearest PLC Measurement step after the Photometric Step.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="photoId">The photo identifier.</param>
        /// <returns>PlcMeasurement Step or Null</returns>
        public static PLCMeasurementStep FindAssociatedPlcMeasurementStep(this Protocol protocol, Guid photoId)
        {
            // Null when the search finds nothing or finds a step that is not a PLCMeasurementStep.
            return protocol.SearchForward(photoId,StepType.PLCMeasurement) as PLCMeasurementStep;
        }

        /// <summary>
        /// Returns if the step is enclosed in a single dispense loop.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="photoId">The id from where we to start searching.</param>
        /// <returns>Boolean indicating if the step is in a single dispense loop.</returns>
        public static bool PLCNeedsBracket(this Protocol protocol, Guid photoId)
        {
            return protocol.IsInSingleDispenseLoop(photoId);
        }

        /// <summary>
        /// Searches the nearest relevant PLC measurement step in past and future.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="photoId">The id from where we to start searching.</param>
        /// <returns>Tuple with PlcMeasurement Steps or (Null,Null).</returns>
        public static Tuple<PLCMeasurementStep, PLCMeasurementStep> FindAssociatedPlcMeasurementSteps(this Protocol protocol, Guid photoId)
        {
            var bracket = protocol.SearchBracket(photoId,StepType.PLCMeasurement);

            // Each element is null independently when the step found on that side is missing or
            // not a PLCMeasurementStep.
            return new Tuple<PLCMeasurementStep, PLCMeasurementStep>(bracket.Item1 as PLCMeasurementStep, bracket.Item2 as PLCMeasurementStep);
        }
       
        /// <summary>
        /// Determines which dispense iteration it is if the step is covered by a single loop dispense.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="stepId">Step Id.</param>
        /// <returns>Dispens Iteration.</returns>
        public static int GetDispenseIterationInSingleDispenseLoop(this Protocol protocol, Guid stepId)
        {
            // int.MaxValue is the result for any step that is not in a kinetic loop with exactly
            // one dispense step among its sisters.
            int dispenseIteration = int.MaxValue;

            var dispenseStep = protocol.GetStep(stepId) as ProtocolStep;

            if (dispenseStep != null && dispenseStep.IsInsideKineticLoop())
            {
                // find all other children of the parent
                IList<Step> parentChildSteps = protocol.GetSisters(dispenseStep).ToList();

                // Zero dispense sisters, or two or more, leave the int.MaxValue result unchanged.
                int dispenseStepCount = parentChildSteps.Where(s => s.Type == StepType.DispenseCmdStep).Count();

                // we need a single iteration to do the check
                if (dispenseStepCount == 1)
                {
                    // A step of DispenseCmdStep type that is not a DispenseStep also leaves
                    // int.MaxValue.
                    DispenseStep dispense = parentChildSteps.FirstOrDefault(f => f.Type == StepType.DispenseCmdStep) as DispenseStep;

                    if (dispense != null)
                    {
                        dispenseIteration = dispense.MeasurementIteration;
                    }
                }
            }
            return dispenseIteration;
        }

        /// <summary>
        /// Determines whether the protocol has Agent Dispense steps.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns><c>true</c> if the protocol has dispense steps, otherwise <c>false</c>.</returns>
        public static bool HasDispenseSteps(this Protocol protocol)
        {
            return protocol.ProtocolSteps.Any(s => s.Type == StepType.DispenseCmdStep);
        }
        /// <summary>
        /// Gets all Agent Dispense steps.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>The dispense steps</returns>
        public static IEnumerable<DispenseStep> GetDispenseSteps(this Protocol protocol)
        {
            // This is materialized with ToList, so later changes to ProtocolSteps do not affect
            // the returned sequence.
            return protocol.ProtocolSteps.Where(s => s.Type == StepType.DispenseCmdStep).Select(d => d as DispenseStep).ToList();
        }

        /// <summary>
        /// Gets all Luminometric filters.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>The luminometric filters</returns>
        public static IEnumerable<LuminometricFilter> GetLuminoFilters(this Protocol protocol)
        {
            // This query is lazy and runs against ProtocolSteps each time it is enumerated. Normal
            // steps and steps with null or empty Filters contribute nothing.
            return protocol.ProtocolSteps.Where(s => s.Type == StepType.LuminescenceMeasurelumino)
                                         .Select(d => d as LuminometricMeasurementStep).Where(l => !l.Normal && l.Filters != null && l.Filters.Count > 0)
                                         .SelectMany(f => f.Filters);
        }

        /// <summary>
        /// Gets all Photometric filters.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>The photometric filters</returns>
        public static IEnumerable<PhotometricFilter> GetPhotometricFilters(this Protocol protocol)
        {
            // Unlike the luminometric variant, there is no Normal check here; only null or empty
            // Filters are skipped.
            return protocol.ProtocolSteps.Where(s => s.Type == StepType.PhotometricFilterMeasurement)
                                         .Select(d => d as PhotometricFilterMeasurementStep).Where(l =>  l.Filters != null && l.Filters.Count > 0)
                                         .SelectMany(f => f.Filters);
        }

        /// <summary>
        /// Determines whether The protocol has a <see cref="FluorometricMeasurementStep"/> for bottom optics.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns><c>true</c> if the protocol has a <see cref="FluorometricMeasurementStep"/> for bottom optics, otherwise <c>false</c>.</returns>
        public static bool HasBottomOpticsMeasurement(this Protocol protocol)
        {
            // Returns on the first step whose reading is below the plate, whether it is
            // fluorometric or TRF.
            foreach (var step in protocol.ProtocolSteps)
            {
                var fluoMeasurementStep = step as FluorometricMeasurementStep;
                if (fluoMeasurementStep != null && fluoMeasurementStep.Reading == ReadingType.BelowPlate)
                {
                    return true;
                }

                var trfMeasurementStep = step as TRFMeasurementStep;
                if (trfMeasurementStep != null && trfMeasurementStep.Reading == ReadingType.BelowPlate)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether The protocol has a <see cref="LuminometricMeasurementStep"/>.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <param name="needCheckCalibration">true if the current protocol requires a calibration check</param>
        /// <param name="needCheckFilters">true if the current protocol requires a check of the filters with the calibration dat</param>
        /// <returns><c>true</c> if the protocol has a <see cref="LuminometricMeasurementStep"/>, otherwise <c>false</c>.</returns>
        public static bool HasLuminometricMeasurement(this Protocol protocol, out bool needCheckCalibration, out bool needCheckFilters)
        {
            bool hasLuminometricMeasurement = false;
            needCheckCalibration = false;
            needCheckFilters = false;

            // The loop stops at the first non-Normal step, since needCheckFilters cannot become
            // more true.
            foreach (var luminoStep in protocol.ProtocolSteps.Where(s => s.Type == StepType.LuminescenceMeasurelumino))
            {
                needCheckCalibration = true;
                hasLuminometricMeasurement = true;
                if (!(luminoStep as LuminometricMeasurementStep).Normal)
                {
                    needCheckFilters = true;
                    break;
                }
            }
            // Used only when there is no LuminescenceMeasurelumino step. needCheckCalibration is
            // set to true on both paths, so it is always true on return, even when the result is
            // false.
            if (!hasLuminometricMeasurement)
            {
                hasLuminometricMeasurement = protocol.ProtocolSteps.Any(s => s.Type == StepType.LuminescenceMeasureCap);
                needCheckCalibration = true;
            }

            return hasLuminometricMeasurement;
        }

        #region PRIVATE METHODS

        /// <summary>
        /// Adjusts DispenseSteps to be the first step in a measurment loop, where multiple loops in one sandwich are allowed
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>if the protocol was modified</returns>
        public static bool OrderDispenseSteps(this Protocol protocol)
        {
            bool protocolChanged = false;

            // first process the outer left bracket loops
            var leftBrackets = protocol.ProtocolSteps.Where(s => s.Type == StepType.BracketLoopLeft);

            // for each outer bracket steps
            foreach (var leftBracket in leftBrackets)
            {
                // recursively process all sub-loops
                protocolChanged |= protocol.RecursiveOrderDispenseSteps(leftBracket);
            }
            return protocolChanged;
        }

        /// <summary>
        /// Adjusts the order of the DispenseSteps to be the first step in a measurment loop.
        /// Processes all nested bracket loops as well.
        /// </summary>
        private static bool RecursiveOrderDispenseSteps(this Protocol protocol, Step step)
        {
            // A null step changes nothing and returns false.
            bool protocolChanged = false;

            if (step != null)
            {
                //First get the children/sisters of the current step
                List<Step> children = new List<Step>();
                // GetChildren fills the supplied list; it is then reordered before being searched
                // for nested loops.
                protocol.GetChildren(step, children);

                // order them
                protocolChanged |= OrderDispenseSteps(children);

                // now for each found control step inside the current sandwich
                // check for more loops and recurse down
                foreach (var child in children)
                {
                    // Only control steps are recursed into, so the recursion depth follows the
                    // bracket nesting.
                    if (child.Type.IsControlStepType())
                    {
                        protocolChanged |= protocol.RecursiveOrderDispenseSteps(child);
                    }
                }
            }

            return protocolChanged;
        }

        /// <summary>
        /// Adjusts all the dispense steps that are or not the first step in a measurment loop. Depends on how many dispensers are there in the loop.
        /// </summary>
        /// <param name="children">The children.</param>
        private static bool OrderDispenseSteps(IEnumerable<Step> children)
        {
            bool protocolChanged = false;

            // Null children, or children without a dispense step, are left untouched and report no
            // change.
            if (children != null)
            {
                IList<Guid> childIds;
                // check what needs to be done
                if (children.Any(c => c.Type == StepType.DispenseCmdStep))
                {
                    // save ids -> to find out if something changed
                    childIds = children.Select(g => g.Id).ToList();

                    // copy dispense steps ->only those
                    List<DispenseStep> dispenseSteps = children.Where(c => c.Type == StepType.DispenseCmdStep)
                                                               .Select(s => s as DispenseStep)
                                                               .OrderBy(o => o.MeasurementIteration)
                                                               .ToList();

                    // copy all other children (minus dispense steps)
                    IEnumerable<Step> otherChildren = children.Where(c => c.Type != StepType.DispenseCmdStep).OrderBy(o => o.OrderNumber);

                    // Dispense steps are placed just before the first measurement step, or at the
                    // lowest dispense OrderNumber if there is none. Example: Wait 0, Measure 1,
                    // Dispense 2 gives anchor 1 and the new order Wait, Dispense, Measure.
                    int anchor = 0;
                    // if there is measurement step inside this loop
                    if (otherChildren.Any(s => s is MeasurementStep))
                    {
                        // get the first measurement step index
                        anchor = otherChildren.First(s => s is MeasurementStep).OrderNumber;
                    }
                    else
                    {
                        // otherwise use the first dispenser index
                        anchor = dispenseSteps.Min(d => d.OrderNumber);
                    }
                    // The list is fully built before any renumbering, because otherChildren is a
                    // lazy query over OrderNumber and would see the new values.
                    List<Step> sortedChildren = new List<Step>();
                    // now add all children BEFORE the index
                    sortedChildren.AddRange(otherChildren.Where(s => s.OrderNumber < anchor));
                    // insert the dispense children now at index
                    sortedChildren.AddRange(dispenseSteps);
                    //add the remaining ones
                    sortedChildren.AddRange(otherChildren.Where(s => s.OrderNumber >= anchor));

                    //now adjust the loops children  for  these sorted children
                    int pos = 0;
                    foreach (var sorted in sortedChildren)
                    {
                        // OrderNumbers are rewritten as 0, 1, 2, … with no gaps, whatever the
                        // original values.
                        sorted.OrderNumber = pos;
                        // A change is detected by comparing Ids by position against the order of
                        // the list as it was passed in, not against the OrderNumber order.
                        protocolChanged = protocolChanged || sorted.Id != childIds[pos];
                        pos++;
                    }
                }
            }

            return protocolChanged;
        }

        #endregion
    }
}
