using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Carries the inputs for building commands for one protocol step. Dispense, kinetic and
    /// well-group values are not constructor arguments; they are filled in later through the Set
    /// methods.
    /// </summary>
    public class MeasurementParameterContainer
    {
        public MeasurementParameterContainer()
        {
            // One loop with zero interval is the default, so a step that never gets kinetic
            // settings still runs exactly once.
            KineticLoopCount = 1;
            KineticInterval = TimeSpan.Zero;
        }

        /// <summary>
        /// Chains to the default constructor first, so the kinetic defaults are in place before the
        /// step values are assigned.
        /// </summary>
        public MeasurementParameterContainer(IProtocolStep domainStep, uint defaultTimer, uint singleCmdMaxLength, PlateDimensions dimensions,
            uint dispenseOffset, Guid currentPlateId, IEnumerable<Point2D> currentArea, uint plateAcceleration, bool useSettleDelay,
            uint plateAdapterHight, MovementType? measurementOrder, TimeSpan? wellInterval, uint currentIteration = 0, uint bottomMinDistance = 0, uint bottomMaxDistance = 0) : this()
        {
            DomainStep = domainStep;
            DispenseOffset = dispenseOffset;
            Dimensions = dimensions;
            CurrentPlateId = currentPlateId;
            // Copied into a new list, so later changes to the caller's sequence do not reach this
            // container. A null area throws here.
            CurrentArea = new List<Point2D>(currentArea);
            SingleCmdMaxLength = singleCmdMaxLength;
            CurrentIteration = currentIteration;
            DefaultTimer = defaultTimer;
            PlateAcceleration = plateAcceleration;
            UseSettleDelay = useSettleDelay;
            PlateAdapterHeight = plateAdapterHight;
            MeasurementOrder = measurementOrder;
            WellInterval = wellInterval;
            BottomMinDistance = bottomMinDistance;
            BottomMaxDistance = bottomMaxDistance;
        }

        public IProtocolStep DomainStep { get; private set; }

        /// <summary>
        /// DispenseSteps, Dispensers and AutoPrimeVolumeSetting stay null until
        /// SetDispenserParameters is called.
        /// </summary>
        public IEnumerable<DispenseStep> DispenseSteps { get; private set; }

        /// <summary>
        /// Data about Plate Geometry
        /// </summary>
        public PlateDimensions Dimensions { get; private set; }

        /// <summary>
        /// This is the offset for Dispenser.
        /// </summary>
        public uint DispenseOffset { get; private set; }

        public Guid CurrentPlateId { get; private set; }

        public IEnumerable<Point2D> CurrentArea { get; private set; }

        /// <summary>
        /// Kinetic parameter
        /// </summary>
        public uint KineticLoopCount { get; private set; }

        /// <summary>
        /// Kinetic parameter
        /// </summary>
        public TimeSpan KineticInterval { get; private set; }

        /// <summary>
        /// This is the maximum execute time for a single command (this one was calculated based on well number and well time.
        /// If command need more time, command should be seperated into different, seperately command.
        /// The loop count will be summation.
        /// </summary>
        public uint SingleCmdMaxLength { get; private set; }

        /// <summary>
        /// This is the total loop count in the protocol. Including Kinetic, Loop by well, AreaScan
        /// </summary>
        public uint CurrentIteration { get; private set; }

        /// <summary>
        /// This is the default WellTime. If some step didn't have any WellTime, the default setting will use this !
        /// </summary>
        public uint DefaultTimer { get; private set; }

        public IEnumerable<IDispenserParameters> Dispensers { get; private set; }

        public AutoPrimeVolume AutoPrimeVolumeSetting { get; private set; }

        public uint PlateAcceleration { get; private set; }

        public bool UseSettleDelay { get; private set; }

        public TimeSpan? WellInterval { get; private set; }

        /// <summary>
        /// MeasureGroupSize and MeasureGroupInterval stay null until SetWellLoopParameters is
        /// called.
        /// </summary>
        public uint? MeasureGroupSize { get; private set; }

        public MovementType? MeasurementOrder { get; private set; }

        public TimeSpan? MeasureGroupInterval { get; private set; }

        public uint PlateAdapterHeight { get; private set; }

        /// <summary>
        /// Instrument units. Multipoint bottom reading throws when the distance to the bottom
        /// optics falls outside BottomMinDistance..BottomMaxDistance. With both left at 0, only a
        /// distance of exactly 0 passes.
        /// </summary>
        public uint BottomMinDistance { get; set; }

        public uint BottomMaxDistance { get; set; }

        public void SetKineticLoopParameters(uint kineticLoopCount, TimeSpan kineticInterval)
        {
            KineticLoopCount = kineticLoopCount;
            KineticInterval = kineticInterval;
        }

        public void SetWellLoopParameters(uint? measureGroupSize, TimeSpan? measureGroupInterval)
        {
            MeasureGroupSize = measureGroupSize;
            MeasureGroupInterval = measureGroupInterval;
        }

        public void SetDispenserParameters(IEnumerable<DispenseStep> dispenseSteps, IEnumerable<IDispenserParameters> dispensers, AutoPrimeVolume autoPrimeVolumeSetting)
        {
            DispenseSteps = dispenseSteps;
            Dispensers = dispensers;
            AutoPrimeVolumeSetting = autoPrimeVolumeSetting;
        }
    }
}
