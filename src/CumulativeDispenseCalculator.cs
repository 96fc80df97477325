using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Represents a calculator of dispensed volumes for protocols
    /// Provides methods for overflow detection, amount of free volume, etcS
    /// </summary>
    public class CumulativeDispenseCalculator
    {
        /// <summary>
        /// Null until SetSession runs; GetCumulativeVolumes throws while it is null.
        /// </summary>
        private Session _session;

        /// <summary>
        /// The percentage of each well's maximum volume that may be filled; 100 by default.
        /// </summary>
        private uint _maxPercent;

        /// <summary>
        /// Creates new calculator without a session
        /// </summary>
        public CumulativeDispenseCalculator()
        {
        }

        /// <summary>
        /// Creates new calculator and calculates total volume dispensed to the wells for every plate
        /// </summary>
        /// <param name="session">Session of the current protocol</param>
        /// <param name="limit">Maximum allowed percentage of the maximum volume in the well of the plate</param>
        public CumulativeDispenseCalculator(Session session, uint limit = 100u)
        {
            // SetSession clears the previous results before the new session is stored.
            SetSession(session, limit);
            CalculateVolumes();
        }

        /// <summary>
        /// Static.
        /// Calculates the amount of volume that can be dispensed to the wells of the plates in plateLayout without overflowing.
        /// Calculates the amount of dispensed volume from the non-empty wells to any direction with assumption that the every well can receive as much volume as possible
        /// </summary>
        /// <param name="limit">Maximum allowed percentage of the maximum volume in the well of the plate</param>
        /// <param name="session">Session of the current protocol</param>
        /// <returns>True if the dispensed volume overflows a well</returns>
        public static bool IsOverflow(Session session, uint limit = 100u)
        {
            // Stops at the first overflow and discards the volumes. A protocol with no Dispense
            // step never overflows.
            return CalculateOverFlow(session, limit, out _, returnImmediatedly: true);
        }

        /// <summary>
        /// Static.
        /// Calculates if a dispense step amount is allowed to be changed
        /// </summary>
        /// <returns>True if allowed, false if not allowed</returns>
        public static bool IsDispenseStepAmountAllowed(Session session, Step parentStep, uint limit = 1)
        {
            bool ret = false;
            List<Step> steps = new List<Step>();
            
            // Collects into steps whatever GetChildren finds under parentStep with these flags.
            session.Protocol.GetChildren(parentStep, steps, true, true, false);

            // True only when more than limit Dispense steps were found; with the default limit of
            // 1 that means at least two.
            if (steps.Where(x => x.Type == StepType.Dispense).Count() > limit)
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Static.
        /// Calculates the amount of volume that can be dispensed to the wells of the plates in plateLayout without overflowing from the specific dispenseStep
        /// Doesn't calculate the dispensed volume from the non-empty wells to any direction
        /// </summary>
        /// <param name="limit">Maximum allowed percentage of the maximum volume in the well of the plate</param>
        /// <param name="session">Session of the current protocol</param>
        /// <param name="dispenseStep">The step from which the free volume is calculated</param>
        /// <returns>Amount of volume in nL which can be dispensed without overflowing</returns>
        /// <exception cref="System.Exception">Area not found</exception>
        public static uint GetFreeVolume(Session session, uint limit = 100u, ProtocolStep dispenseStep = null)
        {
            return CalculateFreeVolume(session, limit, dispenseStep);
        }

        /// <summary>
        /// Calculates total volume dispensed to the wells for every plate
        /// </summary>
        /// <param name="limit">Maximum allowed percentage of the maximum volume in the well of the plate</param>
        /// <param name="session">Session of the current protocol</param>
        public void CalculateVolumes(Session session, uint limit = 100u)
        {
            // Replaces the results of any earlier session.
            SetSession(session, limit);
            CalculateVolumes();
        }

        /// <summary>
        /// Get total volume dispensed to the wells for every plate in sorted order (to make sure proper
        /// plate number is assigned for every plate)
        /// </summary>
        /// <returns>Cumulative volumes of the wells for every plate</returns>
        /// <exception cref="System.Exception">Session not set</exception>
        public IEnumerable<uint?[,]> GetCumulativeVolumes()
        {
            // Also thrown after the parameterless constructor, until CalculateVolumes(session) has
            // run.
            if(_session == null)
            {
                throw new Exception("Session not set");
            }

            List<uint?[,]> cumulativeVolumes = new List<uint?[,]>();

            // Ordered by PlateNumber so each array's position in the result matches the plate
            // order. Plates with no entry are skipped, so a protocol with no Dispense step yields
            // an empty sequence.
            var plateIds = _session.PlateLayout.Plates.OrderBy(s => s.PlateNumber).Select(p => p.Id);

            foreach (Guid plateId in plateIds)
            {
                CumulativeDispenseCalculatorPlate item;
                if (_dispensedVolumes.TryGetValue(plateId, out item))
                {
                    cumulativeVolumes.Add(item.CumulativeVolumes);
                }
            }
            return cumulativeVolumes;
        }

        /// <summary>
        /// Static.
        /// Calculates the amount of volume that can be dispensed to the wells of the plates in plateLayout without overflowing
        /// Calculates the amount of dispensed volume from the non-empty wells to any direction with assumption that the every well can receive as much volume as possible
        /// </summary>
        /// <param name="volumeLimit">Maximum allowed percentage of the maximum volume in the well of the plate</param>
        /// <param name="returnImmediatedly">Stop on first occured overflow or continue calculate volume?</param>
        /// <param name="cumulativeVolumes">Initialized dictionary with plate info which are modified on success</param>
        /// <param name="session">Session of the current protocol</param>
        /// <returns>True if the dispensed volume overflows a well</returns>
        private static bool CalculateOverFlow(Session session, uint volumeLimit, out Dictionary<Guid, CumulativeDispenseCalculatorPlate> cumulativeVolumes, bool returnImmediatedly = true)
        {
            bool isOverFlow = false;

            // Check if session contains dispense step
            if (session.Protocol.ProtocolSteps.Any(s => s.Type == StepType.Dispense))
            {
                // Fresh, empty plates for each call, so results from different calls never add up.
                cumulativeVolumes = InitializeCumulativeVolumes(session.PlateLayout, volumeLimit);
                isOverFlow = CalculateOverFlow(cumulativeVolumes, session, returnImmediatedly);
            }
            else
            {
                // The null is replaced by an empty dictionary in CalculateVolumes.
                cumulativeVolumes = null;
            }

            return isOverFlow;
        }

        /// <summary>
        /// Static.
        /// Calculates the amount of volume that can be dispensed to the wells of the plates in plateLayout without overflowing.
        /// </summary>
        /// <param name="volumeLimit">Maximum allowed percentage of the maximum volume in the well of the plate</param>
        /// <param name="session">Session of the current protocol</param>
        /// <param name="dispenseStep">The step from which the free volume is calculated</param>
        /// <returns>Amount of volume in nL which can be dispensed without overflowing</returns>
        /// <exception cref="System.Exception">Area not found</exception>
        private static uint CalculateFreeVolume(Session session, uint volumeLimit, ProtocolStep dispenseStep = null)
        {
            // Stays 0 when a dispense step outside a Loop is given and the rest of the protocol
            // overflows.
            uint freeVolume = 0;
            // in 0..100 range
            Dictionary<Guid, CumulativeDispenseCalculatorPlate> cumulativeVolumes = InitializeCumulativeVolumes(session.PlateLayout, volumeLimit);

            //distinguish the cases to save resources.
            if (session.Protocol.ProtocolSteps.Any(s => s.Type == StepType.Dispense))
            {
                // The given step is excluded, so the result is the room left for its own volume.
                // The overflow result is used only in the branch for steps outside a Loop.
                bool overflow = CalculateOverFlow(cumulativeVolumes, session, false, dispenseStep);

                // A step under a Loop dispenses only to the wells of its nearest
                // AreaDefinitionStep, so only those wells limit it. This branch runs whether or
                // not the other steps overflowed.
                if (dispenseStep != null && dispenseStep.IsAncestor(StepType.Loop))
                {//make free volume calculation based on the whole protocol, but just for the well selection of the dispense step
                    AreaDefinitionStep sourceArea = FindArea(dispenseStep);
                    if (sourceArea != null)
                    {                        
                        freeVolume = GetFreeVolume(cumulativeVolumes, sourceArea.WellLocations);                        
                    }
                    else
                    {
                        throw new Exception("Area not found");
                    }
                }
                else if (!overflow)
                {//the whole plate selected
                    // Without an area, every well of every plate limits the volume.
                    freeVolume = GetFreeVolume(cumulativeVolumes);                    
                }
            }
            else
            {
                // With no Dispense step, this is the free volume of the empty plates.
                freeVolume = GetFreeVolume(cumulativeVolumes);                
            }

            return freeVolume;
        }        

        /// <summary>
        /// Static.
        /// Calculates the amount of volume that can be dispensed to the wells of the plates in plateLayout without overflowing
        /// Calculates the amount of dispensed volume from the non-empty wells to any direction with assumption that the every well can receive as much volume as possible
        /// </summary>
        /// <param name="returnImmediatedly">Stop on first occured overflow or continue calculate volume?</param>
        /// <param name="cumulativeVolumes">Initialized dictionary with plate info which are modified on success</param>
        /// <param name="session">Session of the current protocol</param>
        /// <returns>True if the dispensed volume overflows a well</returns>
        /// <exception cref="System.Exception">Step is not dispenseStep</exception>
        /// <exception cref="System.Exception">Area not found</exception>
        private static bool CalculateOverFlow(Dictionary<Guid, CumulativeDispenseCalculatorPlate> cumulativeVolumes,
            Session session, bool returnImmediatedly = true, ProtocolStep exceptStep = null)
        {
            bool overflow = false;
            IEnumerable<ProtocolStep> allDispenseSteps;
            // if its underloop, we need to exclude current step
            if(exceptStep != null)
            {
                // Steps are matched by Id, so only the step given is excluded.
                allDispenseSteps = session.Protocol.ProtocolSteps.Where(s => s.Type == StepType.Dispense && s.Id != exceptStep.Id);
            }
            else
            {
                allDispenseSteps = session.Protocol.ProtocolSteps.Where(s => s.Type == StepType.Dispense);
            }
            // Steps with no Loop above them dispense to every well of every plate. Those under a
            // Loop dispense only to the area of their nearest AreaDefinitionStep.
            var dispenseStepsWithNoArea = allDispenseSteps.Where(s => !s.IsAncestor(StepType.Loop));            

            // Steps without an area are handled first. When returnImmediatedly is set and they
            // already overflow, the area steps are not added.
            overflow = HandleStepsWithNoArea(cumulativeVolumes, dispenseStepsWithNoArea, returnImmediatedly);

            if (!overflow || !returnImmediatedly)
            {
                var dispenseStepsWithArea = allDispenseSteps.Where(s => s.IsAncestor(StepType.Loop));                
                // Can only turn overflow on, never back off.
                if (HandleStepsWithArea(cumulativeVolumes, dispenseStepsWithArea, returnImmediatedly))
                {
                    overflow = true;
                }
            }

            return overflow;

        }

        /// <summary>
        /// Helper for checking overflow with or without area selection.
        /// Here operations for steps with area selection is done.
        /// </summary>
        /// <param name="returnImmediatedly">Stop on first occured overflow or continue calculate volume?</param>
        /// <param name="cumulativeVolumes">Initialized dictionary with plate info which are modified on success</param>
        /// <param name="dispenseStepsWithArea">All Dispense Steps with Area selection</param>
        /// <returns>True if the dispensed volume overflows a well</returns>
        private static bool HandleStepsWithArea(Dictionary<Guid, CumulativeDispenseCalculatorPlate> cumulativeVolumes, 
            IEnumerable<ProtocolStep> dispenseStepsWithArea, bool returnImmediatedly = true)
        {
            // Throws if the sequence holds a step that is not a DispenseStep, or one with no
            // AreaDefinitionStep above it.
            bool overflow = false;
            foreach (ProtocolStep step in dispenseStepsWithArea)
            {
                DispenseStep dispenseStep = step as DispenseStep;
                if (dispenseStep != null)
                {
                    AreaDefinitionStep sourceArea = FindArea(dispenseStep);
                    if (sourceArea != null)
                    {                                                
                        // Volume is cast to uint before it is added to the wells.
                        if (!DispenseArea(cumulativeVolumes, sourceArea.WellLocations, (uint)dispenseStep.Volume, returnImmediatedly))
                        {
                            overflow = true;

                            // Going on adds the volume of every remaining step, so the totals
                            // cover the whole protocol even after an overflow.
                            if(!returnImmediatedly)
                                continue;
                            else
                                break;
                        }
                    }
                    else
                    {
                        throw new Exception("Area not found");
                    }
                }
                else
                {
                    throw new Exception("Step is not dispenseStep");
                }
            }
            return overflow;
        }

        /// <summary>
        /// Helper method for getting area selection of the protocol step.
        /// </summary>
        /// <param name="step">The step from which area is needed.</param>
        /// <returns>Area selection field of ProtocolStep</returns>
        private static AreaDefinitionStep FindArea(ProtocolStep step)
        {
            // Null when no AreaDefinitionStep is above the step.
            return step.GetNearestAncestor<AreaDefinitionStep>();
        }

        /// <summary>
        /// Helper for checking overflow with or without area selection.
        /// Here operations for steps without area selection is done.
        /// </summary>
        /// <param name="returnImmediatedly">Stop on first occured overflow or continue calculate volume?</param>
        /// <param name="cumulativeVolumes">Initialized dictionary with plate info which are modified on success</param>
        /// <param name="dispenseStepsWithNoArea">All Dispense Steps with no area selection</param>
        /// <returns>True if the dispensed volume overflows a well</returns>
        private static bool HandleStepsWithNoArea(Dictionary<Guid, CumulativeDispenseCalculatorPlate> cumulativeVolumes, 
            IEnumerable<ProtocolStep> dispenseStepsWithNoArea, bool returnImmediatedly = true)
        {
            bool overflow = false;
            foreach (ProtocolStep step in dispenseStepsWithNoArea)
            {
                DispenseStep dispenseStep = step as DispenseStep;
                if (dispenseStep != null)
                {
                    // Adds the step's volume to every well of every plate.
                    if (!Dispense(cumulativeVolumes, (uint)dispenseStep.Volume, returnImmediatedly))
                    {
                        overflow = true;

                        if (!returnImmediatedly)
                            continue;
                        else
                            break;
                    }
                }
                else
                {
                    throw new Exception("Step is not dispenseStep");
                }
            }
            return overflow;
        }

        /// <summary>
        /// Calculates volume to be dispensed to the wells of every plates
        /// The dispensed volume increased in cumulativeVolumes dictionary
        /// </summary>
        /// <param name="cumulativeVolumes">Initialized dictionary with plate info which are modified on success</param>
        /// <param name="dispensedVolume">Dispensed volume in nL</param>
        /// <param name="returnImmediatedly">Stop on first occured overflow or continue calculate volume?</param>
        /// <returns>Status (OK = true or Overflow = false)</returns>
        private static bool Dispense(Dictionary<Guid, CumulativeDispenseCalculatorPlate> cumulativeVolumes, uint dispensedVolume, bool returnImmediatedly = true)
        {
            bool status = true;
            foreach (var entry in cumulativeVolumes)
            {
                // &= keeps the status false once any plate has overflowed. With returnImmediatedly
                // set, the plates after the first overflow are not updated.
                status &= entry.Value.Dispense(dispensedVolume, returnImmediatedly);
                if (!status && returnImmediatedly)
                    break;
            }
            return status;
        }     

        /// <summary>
        /// Calculates volume to be dispensed to the area of the plates which are selected in the field Area Selection
        /// The dispensed volume increased in cumulativeVolumes dictionary
        /// </summary>
        /// <param name="cumulativeVolumes">Initialized dictionary with plate info which are modified on success</param>
        /// <param name="area">Field Area Selection which consists selected plates and selected wells</param>
        /// <param name="dispensedVolume">Dispensed volume in nL</param>
        /// <param name="returnImmediatedly">Stop on first occured overflow or continue calculate volume?</param>
        /// <returns>Status (OK = true or Overflow = false)</returns>
        private static bool DispenseArea(Dictionary<Guid, CumulativeDispenseCalculatorPlate> cumulativeVolumes, IEnumerable<WellLocation> area, uint dispensedVolume, bool returnImmediatedly = true)
        {
            bool status = true;

            foreach (WellLocation wellLocation in area)
            {
                CumulativeDispenseCalculatorPlate item;
                // Wells on plates that are not in the layout are ignored.
                if (cumulativeVolumes.TryGetValue(wellLocation.Plate.Id, out item))
                {
                    status &= item.Dispense(wellLocation.Coordinate, dispensedVolume);
                    if (!status && returnImmediatedly)
                        break;
                }
            }
            return status;
        }
        
        /// <summary>
        /// Calculates the amount of volume that can be dispensed to the wells
        /// </summary>
        /// <param name="cumulativeVolumes">Initialized dictionary with plate info which are modified on success</param>
        /// <returns>Maximum volume which can be dispensed without overflowing in nL</returns>
        private static uint GetFreeVolume(Dictionary<Guid, CumulativeDispenseCalculatorPlate> cumulativeVolumes, IEnumerable<WellLocation> area = null)
        {
            // The result is the smallest value any plate returns. Plates that return null count
            // only through MaximumDispensableVolume, and only when no plate returned a value.
            // Example: plates giving 50, null and 30 yield 30; plates all giving null, with maxima
            // 200 and 150, yield 150. With no plates the result is uint.MaxValue.
            uint? minFreeVolume = null;
            uint maxFreeVolume = uint.MaxValue;
            foreach (var plate in cumulativeVolumes.ToList())
            {
                var currentPlate = plate.Value;
                uint? plateFreeVolume = currentPlate.GetFreeVolume(area);
                if (plateFreeVolume != null)
                {
                    if (minFreeVolume == null || minFreeVolume.Value > plateFreeVolume.Value)
                    {
                        minFreeVolume = plateFreeVolume.Value;
                        // Nothing can be smaller than 0, so the scan stops.
                        if (minFreeVolume == 0)
                            break;
                    }
                }
                else
                {                    
                    uint freeVolume = currentPlate.MaximumDispensableVolume;
                    if (maxFreeVolume > freeVolume)
                    {
                        maxFreeVolume = freeVolume;
                        // A maximum of 0 also ends the scan.
                        if (maxFreeVolume == 0)
                            break;
                    }
                }
            }

            return minFreeVolume ?? maxFreeVolume;
        }

        /// <summary>
        /// Initializes dictionary with plate information
        /// dictionary that keeps track of volume dispensed to every plate from the session
        /// Key: plate id, Value: plate info
        /// </summary>
        /// <param id="layout">All information about plates</param>
        /// <param id="maxFillPercent">>Maximum allowed percentage of the maximum volume in the well of the plate</param>
        /// <returns>Initialized dictionary for keeping track of volumes</returns>
        private static Dictionary<Guid, CumulativeDispenseCalculatorPlate> InitializeCumulativeVolumes(PlateLayout layout, uint maxFillPercent)
        {
            Dictionary<Guid, CumulativeDispenseCalculatorPlate> cumulativeVolumes = new Dictionary<Guid, CumulativeDispenseCalculatorPlate>();

            foreach (var plate in layout.Plates)
            {
                // One entry per plate id; a repeated id overwrites the earlier entry.
                cumulativeVolumes[plate.Id] = new CumulativeDispenseCalculatorPlate(plate, maxFillPercent);
            }

            return cumulativeVolumes;
        }

        /// <summary>
        /// Calculates total volume dispensed to the wells for every plate
        /// </summary>
        private void CalculateVolumes()
        {
            Dictionary<Guid, CumulativeDispenseCalculatorPlate> cumulativeVolumes;
            // returnImmediatedly is false, so every Dispense step is counted and the volumes are
            // complete even after an overflow.
            OverFlow = CalculateOverFlow(_session, _maxPercent, out cumulativeVolumes, returnImmediatedly: false);
            // The out value is null when the protocol has no Dispense step; an empty dictionary
            // takes its place.
            _dispensedVolumes = cumulativeVolumes ?? new Dictionary<Guid, CumulativeDispenseCalculatorPlate>();
        }

        /// <summary>
        /// Prepares calculator for the usage
        /// </summary>
        /// <param name="limit">Maximum allowed percentage of the maximum volume in the well of the plate</param>
        /// <param name="session">Session of the current protocol</param>
        private void SetSession(Session session, uint limit)
        {
            // Previous results are cleared before the new session and limit are stored.
            ClearPrevious();
            _session = session;
            _maxPercent = limit;
        }

        /// <summary>
        /// Clear volume informations
        /// </summary>
        private void ClearPrevious()
        {
            _session = null;            
            _dispensedVolumes = new Dictionary<Guid, CumulativeDispenseCalculatorPlate>();
            // Reset, so a new session does not inherit the last overflow.
            OverFlow = false;            
        }

        private Dictionary<Guid, CumulativeDispenseCalculatorPlate> _dispensedVolumes = new Dictionary<Guid, CumulativeDispenseCalculatorPlate>();  // Key: plate id, Value: Plate with calculated dispensed volumes        

        /// <summary>
        /// Set by the last CalculateVolumes; false before any calculation and after ClearPrevious.
        /// </summary>
        public bool OverFlow { get; private set; }
    }
}
