/*
 * Adds the reader's rules to the protocol manager. After a protocol step is added or moved,
 * Protocol.OrderDispenseSteps re-sorts the steps. CanMoveStep first takes the base answer, then
 * narrows it for targets whose parent is checked against MultipointEvaluation. It places dispense
 * steps by their MeasurementIteration, and other steps relative to the measurement step and
 * IterationDone markers among the future sisters. FindPositions locates the measurement and the
 * sister in that ordered list for both CanMoveStep and IsValidDestination. CanHaveAsChild keeps
 * multipoint and fluoro-spot-equivalent measurements out of a multipoint evaluation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class ReaderProtocolManager : ProtocolManager
    {
        public ReaderProtocolManager(IDomainStepCreator domainStepCreator) : base(domainStepCreator)
        {
        }

        public override Guid AddStep(StepType type, string name = null, Guid parentId = default, Guid sisterId = default)
        {
            var stepId = base.AddStep(type, name, parentId, sisterId);

            // The order is reapplied only when the base actually added the step (a non-empty id)
            // and the step is a protocol step.
            if (stepId != default && type.IsProtocolStepType())
            {
                Protocol.OrderDispenseSteps();
            }

            return stepId;
        }

        public override bool CanMoveStep(Guid stepId, Guid parentId = default, Guid sisterId = default)
        {
            // Every branch below runs only when the base allowed the move, so the reader rules can
            // only narrow the base answer, never widen it.
            var canMove = base.CanMoveStep(stepId, parentId, sisterId);

            // This is fixed at false, so the extra rules apply only when both a parent and a
            // sister are given.
            var digitalSpotting = false;

            if (canMove && parentId != default && (digitalSpotting || sisterId != default))
            {
                var parentStep = Protocol.GetStep(parentId);
                if (parentStep.HasOneOfThoseAsAncestor(new List<StepType> { StepType.MultipointEvaluation }, true))
                {
                    // The future sisters are the protocol steps already under the target parent,
                    // in OrderNumber order. The moved step itself is among them when it already
                    // sits under that parent. An empty list keeps the base answer.
                    var sistersToBe = Protocol.ProtocolSteps.Where(s => s.Parent != null && s.Parent.Id == parentId)
                                              .OrderBy(o => o.OrderNumber).ToList();
                    if (sistersToBe.Count > 0)
                    {
                        var step = Protocol.GetStep(stepId);
                        // An IterationDone sister marks a measurement iteration sequence, where
                        // dispense steps must keep their iteration order.
                        if (sistersToBe.Any(s =>
                            s.Type == StepType.IterationDone)) // in a measurement iteration sequence
                        {
                            if (step is DispenseStep dispenseStep)
                            {
                                if (sisterId == default)
                                {
                                    // The move is refused when the first sister is a dispense step
                                    // with a lower iteration than the moved one.
                                    var firstSisterStep = sistersToBe.First() as DispenseStep;
                                    if (firstSisterStep != null &&
                                        firstSisterStep.MeasurementIteration < dispenseStep.MeasurementIteration)
                                    {
                                        canMove = false; // cannot be dropped before a lower iteration step
                                    }
                                }
                                else
                                {
                                    // The sister must be a dispense step whose iteration is no
                                    // higher than the moved one's. Example: moving iteration 2
                                    // after a sister of iteration 3 is refused; after iteration 1
                                    // or 2 it may pass.
                                    var wantedSister = Protocol.GetStep(sisterId) as DispenseStep;
                                    if (wantedSister == null ||
                                        wantedSister.MeasurementIteration > dispenseStep.MeasurementIteration)
                                    {
                                        canMove = false; // sister is not a DispenseStep or has higher iteration
                                    }
                                    else if (sistersToBe.Last().Id != sisterId) // is not the last child
                                    {
                                        // The successor is the step that will follow the moved
                                        // one. If it is a dispense step of lower iteration, the
                                        // move is refused, so the iterations around the insert
                                        // point never fall. Example: sister iteration 1, moved
                                        // iteration 2, successor iteration 1: refused; successor
                                        // iteration 3: allowed.
                                        var index = sistersToBe.FindIndex(s => s.Id == sisterId);
                                        var successor = sistersToBe[index + 1];

                                        if (successor is DispenseStep &&
                                            (successor as DispenseStep).MeasurementIteration <
                                            dispenseStep.MeasurementIteration)
                                        {
                                            canMove = false;
                                        }
                                    }
                                }
                            }
                            else if (step is MeasurementStep)
                            {
                                // A measurement step may only move after a sister that exists
                                // under the target parent.
                                FindPositions(sistersToBe, sisterId, out var measurementFound, out var measurementStepPosition,
                                              out var sisterFound, out var sisterPosition);

                                if (!sisterFound)
                                {
                                    canMove = false;
                                }
                                else if (measurementFound)
                                {
                                    // When a measurement step is among the sisters (possibly the
                                    // moved one itself), the move is allowed after the dispense
                                    // directly before it, or after any sister at or past its
                                    // position. It is refused for earlier sisters.
                                    if (Protocol.GetStep(sisterId) is DispenseStep &&
                                        measurementStepPosition ==
                                        sisterPosition + 1) // we move a dispense before a MeasurementStep
                                    {
                                        canMove = true;
                                    }
                                    else if (sisterPosition >= measurementStepPosition)
                                    {
                                        canMove = true;
                                    }
                                    else
                                    {
                                        canMove = false;
                                    }
                                }
                                else if (sistersToBe
                                         .Where(s => s.Type == StepType.IterationDone).OrderBy(o => o.OrderNumber)
                                         .Last().Id != sisterId)
                                {
                                    // With no measurement step among the sisters, a measurement
                                    // step may only go after the last IterationDone.
                                    canMove = false;
                                }
                            }
                            else if (Protocol.GetStep(sisterId) is DispenseStep && sistersToBe.Last().Id != sisterId)
                            {
                                // A step that is neither dispense nor measurement is refused when
                                // the sister is a dispense step followed by a dispense or
                                // measurement step, so it cannot be placed inside such a run.
                                var index = sistersToBe.FindIndex(s => s.Id == sisterId);
                                var successor = sistersToBe[index + 1];

                                if (successor is DispenseStep || successor is MeasurementStep)
                                {
                                    canMove = false;
                                }
                            }
                        }
                        else
                        {
                            // Outside an iteration sequence the placement of dispense steps is
                            // checked; other step types get null here, which IsValidDestination
                            // accepts.
                            canMove = IsValidDestination(sistersToBe, step as DispenseStep, sisterId, digitalSpotting);
                        }
                    }
                }
            }

            return canMove;
        }

        public override bool MoveStep(Guid stepId, Guid parentId = default, Guid sisterId = default)
        {
            var moved = false;

            if (CanMoveStep(stepId, parentId, sisterId))
            {
                DoMoveStep(stepId, parentId, sisterId);

                // The step is looked up after the move, and only protocol steps trigger a reorder.
                // The method reports true whatever OrderDispenseSteps returns.
                if (Protocol.GetStep(stepId).Type.IsProtocolStepType())
                {
                    Protocol.OrderDispenseSteps();
                }

                moved = true;
            }

            return moved;
        }

        public override bool UpdateStepOrder()
        {
            // Returns whatever the ordering reports, whereas the base manager always reports
            // false.
            return Protocol.OrderDispenseSteps();
        }

        protected override bool CanHaveAsChild(Guid stepId, Guid parentId = default)
        {
            // The base step-type rules come first. Because it uses the manager's GetStep, a step
            // still being created in AddStep is found too.
            var canAdd = base.CanHaveAsChild(stepId, parentId);
            if (!canAdd)
            {
                return false;
            }

            // Check if the step to be added allows to contain a multipoint evaluation
            // Meaning parent is a multipoint evaluation or a control step inside a multipoint evaluation
            var parent = Protocol.GetStep(parentId);
            if (parent != null)
            {
                // The extra rules apply only when MultipointEvaluation is among the parent's step
                // types as returned by GetParentStepTypes.
                if (parent.GetParentStepTypes().Any(p => p == StepType.MultipointEvaluation))
                {
                    var stepToAdd = GetStep(stepId);
                    var measurementStep = stepToAdd as MeasurementStep;
                    if (measurementStep != null && measurementStep.IsMultipoint)
                    {
                        return false; // forbid to drop a multipoint evaluation into another multipoint evaluation
                    }

                    if (measurementStep?.IsFluoroSpotEquivalentMeasurement == true)
                    {
                        return false; // forbid to drop a fluo spot eval into another multipoint evaluation
                    }

                    // stepToAdd is not null here, because the base returns false for an unknown
                    // step.
                    if (stepToAdd.Type.IsControlStepType())
                    {
                        // check children of control step for multipoint eval measurement steps
                        var children = new List<Step>();
                        // A control step brings its descendants along, so each measurement step
                        // that GetChildren collects under it is held to the same two bans.
                        Protocol.GetChildren(stepToAdd, children, true, true);
                        foreach (var child in children.Where(s => s.Type.IsMeasurementStepType()))
                        {
                            var childMeasurementStep = child as MeasurementStep;
                            if (childMeasurementStep != null && childMeasurementStep.IsMultipoint)
                            {
                                return false; // forbid to drop a multipoint evaluation into another multipoint evaluation
                            }

                            if (childMeasurementStep?.IsFluoroSpotEquivalentMeasurement == true)
                            {
                                return false; // forbid to drop a fluo spot eval into another multipoint evaluation
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Accepts every non-dispense step. A dispense step whose destination names a sister may
        /// only sit directly before the measurement step, and is refused when no measurement sister
        /// exists. Example: sisters [D0, D1, M2] with sister D1 give positions 1 and 2, so the move
        /// is allowed; sister D0 is refused.
        /// </summary>
        private static bool IsValidDestination(IEnumerable<ProtocolStep> sistersToBe, DispenseStep dispense,
            Guid sisterId, bool enforceSisterStepValidation = false)
        {
            var canMove = true;
            if (dispense != null)
            {
                // When the flag is off and no sister is given, the dispense goes last and is not
                // checked.
                if (enforceSisterStepValidation || (sisterId != default))
                {
                    FindPositions(sistersToBe, sisterId, out var measurementFound, out var measurementStepPosition,
                                  out var sisterFound, out var sisterStepPosition);
                    if (measurementFound)
                    {
                        // A measurement step at position 0 leaves no place before it, so any named
                        // sister is refused.
                        if (measurementStepPosition == 0)
                        {
                            // case DispenseStep with any iteration being moved to first position in order before measurement step
                            if (sisterId !=
                                default) // sisterId is optional; if it is default, the moved step will be put in last place
                            {
                                canMove = false; // not allowed to put DispenseStep before MeasurementStep
                            }
                        }
                        else
                        {
                            // A sister not found among the sisters is refused as well.
                            if (sisterId == default || !sisterFound)
                            {
                                canMove = false; // not allowed to put DispenseStep before MeasurementStep
                            }
                            else
                            {
                                if (sisterStepPosition != measurementStepPosition - 1) // the step before measurement...
                                {
                                    canMove = false; // not allowed to put DispenseStep before MeasurementStep
                                }
                            }
                        }
                    }
                }
            }

            return canMove;
        }

        /// <summary>
        /// Walks the ordered sisters by index and reports where a measurement step and the given
        /// sister sit. With no sister it stops at the first measurement step. Example: [D0, M1, D2]
        /// with sister D2 gives measurement 1 and sister 2; [D0, M1] with sister D0 gives sister 0
        /// and measurement 1. A measurement step that comes after an earlier one but before the
        /// sister overwrites the earlier position.
        /// </summary>
        private static void FindPositions(IEnumerable<ProtocolStep> sistersToBe, Guid sisterId,
            out bool measurementFound, out int measurementStepPosition, out bool sisterFound,
            out int sisterStepPosition)
        {
            measurementFound = false;
            measurementStepPosition = 0;
            sisterFound = false;
            sisterStepPosition = 0;
            var position = 0;
            foreach (var sister in sistersToBe)
            {
                if (sister is MeasurementStep)
                {
                    measurementStepPosition = position;
                    measurementFound = true;
                    // Stops at this measurement when no sister is wanted, or when the sister was
                    // already seen earlier, so it is the first measurement after the sister.
                    if ((sisterId == default) ||
                        sisterFound) // no special sister or sisterstep already found (order!)
                    {
                        break;
                    }
                }

                if (sisterId != default && sister.Id == sisterId)
                {
                    sisterStepPosition = position;
                    sisterFound = true;
                    // Stops once both are known; a sister seen before any measurement lets the
                    // loop go on to find the next one.
                    if (measurementFound) // MeasurementStep must be found before sisterStep
                    {
                        break;
                    }
                }

                position++;
            }
        }
    }
}
