/*
 * Tests for building and querying a reader protocol. A session from the layout tests gets an empty
 * protocol, and steps are added either directly with fresh ids or through a ReaderProtocolManager
 * bound to that session. The assertions check where added or moved steps land, how siblings are
 * numbered, which placements are refused, where PLC steps are inserted, and what the protocol
 * queries report. A second class drives ReaderProtocolRules on the same kind of session: well
 * counts, kinetic timing, the pre-execution check, and the protected validations. A subclass
 * exposes those validations so they can append to a shared error list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain;
using Xunit;

namespace Brimerel.MIP.Reader.Domain.Tests
{
    /// <summary>
    /// The step creator a caller hands in: an instrument module with no steps of its own.
    /// </summary>
    internal class CallerStepCreator : DomainStepCreator
    {
    }

    /// <summary>
    /// Each test builds its own session or protocol, so no state carries between tests; the static
    /// helpers are also called by the rules and result tests.
    /// </summary>
    public class ProtocolTests
    {
        /// <summary>
        /// Reuses the layout tests' session for its plates and template, but replaces the protocol
        /// with an empty one so every test starts with no steps.
        /// </summary>
        internal static Session NewSession()
        {
            var session = LayoutTests.NewSession();
            session.Protocol = new Protocol();
            return session;
        }

        /// <summary>
        /// The id is set before AddStep because later lookups such as GetStep, MoveStep and the PLC
        /// searches go by id. The step is returned with its concrete type so callers can set or
        /// read its own properties.
        /// </summary>
        internal static T Add<T>(Protocol protocol, T step, Step parent = null) where T : Step
        {
            step.Id = Guid.NewGuid();
            protocol.AddStep(step, parent, null);
            return step;
        }

        /// <summary>
        /// SetSession must run before the manager is used. The protocol returned is the session's
        /// own object, so assertions on it see every change the manager makes.
        /// </summary>
        private static (ReaderProtocolManager Manager, Protocol Protocol) NewManager()
        {
            var session = NewSession();
            var manager = new ReaderProtocolManager(new CallerStepCreator());
            manager.SetSession(session);
            return (manager, session.Protocol);
        }

        /// <summary>
        /// Container and area steps without a dedicated class in these tests are stood in by a
        /// GeneralReaderProtocolStep that carries only the requested Type.
        /// </summary>
        private static Step Loop(Protocol protocol, StepType type, Step parent = null)
        {
            return Add(protocol, new GeneralReaderProtocolStep { Type = type }, parent);
        }

        [Fact]
        public void AddStepPlacesTheCreatedStepAfterItsSisterAndNumbersTheSisters()
        {
            var (manager, protocol) = NewManager();

            // PlateIn and PlateOut are added at the top level first. The pause then names PlateIn
            // as its sister and is placed right after it, which pushes PlateOut to third place.
            var plateIn = manager.AddStep(StepType.PlateIn, "In");
            var plateOut = manager.AddStep(StepType.PlateOut, "Out");
            var pause = manager.AddStep(StepType.Pause, "Wait", sisterId: plateIn);

            var order = new List<Step>();
            // GetChildren with a null parent fills the list with the top-level steps in their
            // order; the expected numbers 0, 1 and 2 show the siblings were renumbered after the
            // insertion.
            protocol.GetChildren(null, order);
            Assert.Equal(new[] { plateIn, pause, plateOut }, order.Select(s => s.Id));
            Assert.Equal(new[] { 0, 1, 2 }, order.Select(s => s.OrderNumber));
            // The manager fills in defaults: a new pause waits five seconds, and a new area
            // definition starts with one location per well of the session's 96-well plate.
            Assert.Equal(TimeSpan.FromSeconds(5), ((PauseStep)protocol.GetStep(pause)).PauseTime);
            Assert.Equal(96, ((AreaDefinitionStep)protocol.GetStep(manager.AddStep(StepType.AreaDefinition))).WellLocations.Count);
        }

        [Fact]
        public void AddStepRefusesAnUnknownParentAndAChildTheParentMayNotHold()
        {
            var (manager, protocol) = NewManager();
            var pause = manager.AddStep(StepType.Pause);
            var measurement = Add(protocol, new PhotometricFilterMeasurementStep());

            // A refused add returns Guid.Empty instead of throwing. Here three cases are refused:
            // an unknown parent, PlateOut under a pause, and a top-level blank subtraction. The
            // count of 2 shows none of them was added.
            Assert.Equal(Guid.Empty, manager.AddStep(StepType.Pause, parentId: Guid.NewGuid()));
            Assert.Equal(Guid.Empty, manager.AddStep(StepType.PlateOut, parentId: pause));
            Assert.Equal(Guid.Empty, manager.AddStep(StepType.BlankSubtraction));
            Assert.Equal(2, protocol.ProtocolSteps.Count);

            // The same blank subtraction is accepted under a measurement and linked to it as its
            // parent.
            var blank = manager.AddStep(StepType.BlankSubtraction, parentId: measurement.Id);
            Assert.Same(measurement, protocol.GetStep(blank).Parent);
            // A type the manager cannot create throws rather than returning Guid.Empty, so callers
            // must handle both outcomes.
            Assert.Throws<NotImplementedException>(() => manager.AddStep(StepType.Shake));
        }

        [Fact]
        public void MovesIntoTheStepsOwnSubtreeAreRefused()
        {
            var (manager, protocol) = NewManager();
            var loop = Add(protocol, new KineticLoopStep());
            var inner = Loop(protocol, StepType.AreaDefinition, loop);
            var pause = manager.AddStep(StepType.Pause);

            // A step may not move under itself or under one of its own descendants. Naming a
            // sister id that does not exist also refuses an otherwise plain move.
            Assert.False(manager.CanMoveStep(loop.Id, inner.Id));
            Assert.False(manager.CanMoveStep(loop.Id, loop.Id));
            Assert.False(manager.CanMoveStep(pause, loop.Id, Guid.NewGuid()));
            // MoveStep with a target parent re-parents the pause under the inner step. Given only
            // an id, it moves the inner step to the top level, after which loop and inner are
            // numbered 0 and 1.
            Assert.True(manager.MoveStep(pause, inner.Id));
            Assert.Same(inner, protocol.GetStep(pause).Parent);
            Assert.True(manager.MoveStep(inner.Id));
            Assert.Equal(new[] { 0, 1 }, new[] { loop.OrderNumber, inner.OrderNumber });
        }

        [Fact]
        public void InsideAMultipointEvaluationADispenseGoesOnlyRightBeforeTheMeasurement()
        {
            var (manager, protocol) = NewManager();
            var multipoint = Loop(protocol, StepType.MultipointEvaluation);
            var pause = Add(protocol, new PauseStep(), multipoint);
            var measurement = Add(protocol, new PhotometricFilterMeasurementStep(), multipoint);
            var dispense = Add(protocol, new DispenseStep());

            // The third argument is the sister the step would follow. Following the pause puts the
            // dispense directly before the measurement and is allowed; following the measurement
            // is refused.
            Assert.True(manager.CanMoveStep(dispense.Id, multipoint.Id, pause.Id));
            Assert.False(manager.CanMoveStep(dispense.Id, multipoint.Id, measurement.Id));

            // A kinetic loop that holds a multipoint measurement may not be moved into a
            // multipoint evaluation.
            var nested = Loop(protocol, StepType.KineticLoop);
            Add(protocol, new PhotometricFilterMeasurementStep { IsMultipoint = true }, nested);
            Assert.False(manager.CanMoveStep(nested.Id, multipoint.Id));
        }

        [Fact]
        public void UpdateStepOrderOrdersTheDispensesOfALoopByIteration()
        {
            var (manager, protocol) = NewManager();
            var loop = Loop(protocol, StepType.BracketLoopLeft);
            var second = Add(protocol, new DispenseStep { MeasurementIteration = 2 }, loop);
            var measurement = Add(protocol, new PhotometricFilterMeasurementStep(), loop);
            var first = Add(protocol, new DispenseStep { MeasurementIteration = 1 }, loop);

            // UpdateStepOrder reports whether it changed anything. The dispenses are put in
            // MeasurementIteration order, iteration 1 then 2, ahead of the measurement. The second
            // call finds the order already right and returns false.
            Assert.True(manager.UpdateStepOrder());
            Assert.Equal(new[] { 0, 1, 2 }, new[] { first.OrderNumber, second.OrderNumber, measurement.OrderNumber });
            Assert.False(manager.UpdateStepOrder());
        }

        [Fact]
        public void PlcStepsGoBeforeEachDispenseAndAtTheEndAndAreFoundAgain()
        {
            var protocol = new Protocol();
            Add(protocol, new PlateInStep());
            var dispense = Add(protocol, new DispenseStep());
            var photometric = Add(protocol, new PhotometricFilterMeasurementStep { PathLenghtCorrection = true });

            // The call is made twice to show it is repeatable. The expected order holds exactly
            // one PLC step before the dispense and one after the measurement that has
            // PathLenghtCorrection set, so the second call adds nothing.
            protocol.AddPlcMeasurementSteps(new CallerStepCreator());
            protocol.AddPlcMeasurementSteps(new CallerStepCreator());

            var order = new List<Step>();
            protocol.GetChildren(null, order);
            Assert.Equal(new[] { StepType.PlateIn, StepType.PLCMeasurement, StepType.DispenseInMeasure, StepType.PhotometricFilterMeasurement, StepType.PLCMeasurement },
                order.Select(s => s.Type));
            // The single lookup returns the PLC step after the measurement. The pair lookup
            // returns the one before the dispense first and the one after the measurement second.
            Assert.Same(order[4], protocol.FindAssociatedPlcMeasurementStep(photometric.Id));
            var bracket = protocol.FindAssociatedPlcMeasurementSteps(photometric.Id);
            Assert.Equal((order[1], order[4]), (bracket.Item1, bracket.Item2));
            Assert.True(protocol.IsPlcMeasurement());
            // The inserted PLC step is expected to carry the wavelengths 900 and 975, in that
            // order.
            Assert.Equal(new[] { 900, 975 }, ((PLCMeasurementStep)order[1]).Wavelengths.Select(w => w.Wavelength));
        }

        [Fact]
        public void ProtocolQueriesFindDispensesFiltersAndOptics()
        {
            var protocol = new Protocol();
            var loop = Add(protocol, new KineticLoopStep());
            var dispense = Add(protocol, new DispenseStep { MeasurementIteration = 3 }, loop);
            var photometric = Add(protocol, new PhotometricFilterMeasurementStep(), loop);
            photometric.Filters.Add(new PhotometricFilter { Wavelength = 450 });
            var lumino = Add(protocol, new LuminometricMeasurementStep { Normal = false });
            lumino.Filters.Add(new LuminometricFilter { Wavelength = 560 });
            var fluoro = Add(protocol, new FluorometricFilterMeasurementStep());

            // The dispense inside the kinetic loop is found by the protocol-wide queries, and its
            // MeasurementIteration of 3 is read back by id.
            Assert.True(protocol.HasDispenseSteps());
            Assert.Equal(new[] { dispense }, protocol.GetDispenseSteps());
            Assert.Equal(3, protocol.GetDispenseIterationInSingleDispenseLoop(dispense.Id));
            // The photometric step shares the kinetic loop with a dispense, and the test expects
            // PLCNeedsBracket to be true for it.
            Assert.True(protocol.PLCNeedsBracket(photometric.Id));
            Assert.Equal(new[] { 450 }, protocol.GetPhotometricFilters().Select(f => f.Wavelength));
            Assert.Equal(new[] { 560 }, protocol.GetLuminoFilters().Select(f => f.Wavelength));
            // A luminometric step with Normal false and one filter sets both out flags to true.
            Assert.True(protocol.HasLuminometricMeasurement(out var calibration, out var filters) && calibration && filters);
            Assert.False(protocol.IsPlcMeasurement());
            // No step yet reads below the plate or selects a normal beam, so both queries are
            // false until the two changes below.
            Assert.False(protocol.HasBottomOpticsMeasurement());
            Assert.False(protocol.IsNormalBeamSelected());

            // Setting the existing fluorometric step to a normal beam and adding a BelowPlate
            // multi-wavelength step turns both queries true.
            fluoro.Beam = BeamType.Normal;
            Add(protocol, new FluorometricMultiWLMeasurementStep { Reading = ReadingType.BelowPlate });
            Assert.True(protocol.HasBottomOpticsMeasurement());
            Assert.True(protocol.IsNormalBeamSelected());
        }
    }

    /// <summary>
    /// Opens the rules' protected validations to the tests.
    /// </summary>
    internal class OpenProtocolRules : ReaderProtocolRules
    {
        public OpenProtocolRules(Session session) : base(session)
        {
        }

        /// <summary>
        /// Each wrapper only forwards to a protected validation. A failed validation returns false
        /// and appends a ValidationError that names the faulty property, so the list grows in call
        /// order.
        /// </summary>
        public bool Area(AreaDefinitionStep step, List<ValidationError> errors) => ValidateAreaStep(step, errors);

        public bool Points(MeasurementStep step, List<ValidationError> errors) => ValidateMeasurementStep(step, errors);

        public bool Pause(PauseStep step, List<ValidationError> errors) => ValidatePauseStep(step, errors);

        /// <summary>
        /// The shake checks differ from the others: they return a single error through an out
        /// parameter instead of filling a list.
        /// </summary>
        public bool Shake(ShakeStep step, out ValidationError error) => ValidateMaximumShakeTimes(step, out error);

        public bool Shake(KineticLoopStep step, out ValidationError error) => ValidateMaximumShakeTimes(step, out error);
    }

    public class ProtocolRulesTests
    {
        [Fact]
        public void RulesDescribeThePlatesAndTheDefaultArea()
        {
            var session = ProtocolTests.NewSession();
            // A distinct well top diameter is set so GetWellDiameter can be checked against a
            // known value.
            session.PlateLayout.DefaultPlateTemplate.WellTopDiameter = 6.9m;
            var rules = new ReaderProtocolRules(session);

            // With no samples placed, the default area selection covers every one of the 96 wells.
            Assert.Equal(96, rules.GetNumberOfWellsInPlate());
            Assert.Equal(96, rules.GetDefaultAreaSelection().Count());
            Assert.Equal(6.9m, rules.GetWellDiameter());
            Assert.False(rules.IsCuvetteTemplate);

            // Once a sample sits at well (0,0), the default area selection narrows to that single
            // well.
            LayoutTests.Manager(session).AddSample(session.PlateLayout.Plates[0].Id, new WellCoordinate(0, 0), new List<SampleGroup>(session.PlateLayout.SampleGroups),
                SampleType.Unknown, "S1", 1, 1, null);
            Assert.Single(rules.GetDefaultAreaSelection());
            // A second plate with a 24 by 16 template makes the plates disagree on well count, and
            // GetNumberOfWellsInPlate then throws instead of picking one.
            session.PlateLayout.Plates.Add(new Plate { PlateTemplate = new PlateTemplate { WellCountX = 24, WellCountY = 16 } });
            Assert.Throws<InvalidOperationException>(() => rules.GetNumberOfWellsInPlate());
        }

        [Fact]
        public void KineticLoopTimesGiveTheEstimateAndTheIterations()
        {
            var session = ProtocolTests.NewSession();
            // The loop runs 4 times with a 30 second interval within a 2 minute total; the test
            // expects a 90 second estimate and 5 iterations from these values.
            var loop = ProtocolTests.Add(session.Protocol, new KineticLoopStep { LoopCount = 4, IterationInterval = TimeSpan.FromSeconds(30), TotalDuration = TimeSpan.FromMinutes(2) });
            var rules = new ReaderProtocolRules(session);

            Assert.True(rules.GetEstimatedTotalTime(out var estimate, loop.Id));
            Assert.Equal(TimeSpan.FromSeconds(90), estimate);
            Assert.True(rules.GetNumberOfKineticIterations(out var iterations, loop.Id));
            Assert.Equal(5, iterations);

            // A 3 minute interval is longer than the 2 minute total, so the iteration count fails
            // and reports 1. A LoopCount of 0 makes the estimate fail as well.
            loop.IterationInterval = TimeSpan.FromMinutes(3);
            Assert.False(rules.GetNumberOfKineticIterations(out iterations, loop.Id));
            Assert.Equal(1, iterations);
            loop.LoopCount = 0;
            Assert.False(rules.GetEstimatedTotalTime(out estimate, loop.Id));
        }

        [Fact]
        public void ADispenseOnAPlateLowerThanTheTipIsRefusedBeforeExecution()
        {
            var session = ProtocolTests.NewSession();
            var rules = new ReaderProtocolRules(session);
            var errors = new List<PreExecutionInformation>();
            ProtocolTests.Add(session.Protocol, new DispenseStep());

            // With the default plate height the dispense passes and adds no error. Lowering
            // PhysicalSizeZ to 10 fails the check and adds exactly one entry, which is why
            // Assert.Single holds on the shared list.
            Assert.True(rules.PreExecutionProtocolCheck(true, errors));
            session.PlateLayout.DefaultPlateTemplate.PhysicalSizeZ = 10m;
            Assert.False(rules.PreExecutionProtocolCheck(true, errors));

            var error = Assert.Single(errors);
            Assert.Equal(PreExecutionInformationType.ProtocolDispenseLowPlate, error.Type);
            Assert.Equal(Resources.Reader_Domain.RulesErrorDispensePlateTooLow, error.Message);
            // A new Session without the test setup also fails the check.
            Assert.False(new ReaderProtocolRules(new Session()).PreExecutionProtocolCheck(true, errors));
        }

        [Fact]
        public void PathLengthCorrectionIsAllowedForPlcStepsOn96And384WellPlates()
        {
            var session = ProtocolTests.NewSession();
            var plc = ProtocolTests.Add(session.Protocol, new PLCMeasurementStep());
            var filter = ProtocolTests.Add(session.Protocol, new PhotometricFilterMeasurementStep());
            var rules = new ReaderProtocolRules(session);

            // Path length correction is allowed for the PLC step but not for a plain photometric
            // one. Changing the template's WellCountX to 6 refuses it for the PLC step too.
            Assert.True(rules.IsPathLengthCorrectionAllowed(plc.Id));
            Assert.False(rules.IsPathLengthCorrectionAllowed(filter.Id));
            session.PlateLayout.DefaultPlateTemplate.WellCountX = 6;
            Assert.False(rules.IsPathLengthCorrectionAllowed(plc.Id));
        }

        [Fact]
        public void ProtectedValidationsReportTheFaultyProperty()
        {
            var session = ProtocolTests.NewSession();
            var rules = new OpenProtocolRules(session);
            var errors = new List<ValidationError>();
            var area = new AreaDefinitionStep();
            var points = new PhotometricFilterMeasurementStep { IsMultipoint = true };
            // The grid is set up with setAllSelected false, and one extra point is then added at
            // (0,0); the test expects this combination to fail validation.
            points.SetMultiPointMeasurementGrid(5, setAllSelected: false);
            points.WellPoints.Add(new WellGridPoint { X = 0, Y = 0 });

            // An empty area fails; a well on a plate that is not in the layout fails; a well on
            // the layout's first plate passes. The two failures add the first two WellLocations
            // errors.
            Assert.False(rules.Area(area, errors));
            area.WellLocations.Add(new WellLocation { Plate = new Plate(), Coordinate = new WellCoordinate(0, 0) });
            Assert.False(rules.Area(area, errors));
            area.WellLocations[0].Plate = session.PlateLayout.Plates[0];
            Assert.True(rules.Area(area, errors));
            Assert.False(rules.Points(points, errors));
            var single = new PhotometricFilterMeasurementStep();
            // A fresh measurement has no points and fails; SetSinglePointMeasurement makes it
            // pass.
            Assert.False(rules.Points(single, errors));
            single.SetSinglePointMeasurement();
            Assert.True(rules.Points(single, errors));
            // A timed pause of half a second fails on PauseTime, while a pause waiting for user
            // action passes without any time set.
            Assert.False(rules.Pause(new PauseStep { UserAction = false, PauseTime = TimeSpan.FromMilliseconds(500) }, errors));
            Assert.True(rules.Pause(new PauseStep { UserAction = true }, errors));
            // The five failures above appear once each, in call order, showing that passing
            // validations add nothing to the list.
            Assert.Equal(new[] { "WellLocations", "WellLocations", "WellPoints", "WellPoints", "PauseTime" }, errors.Select(e => e.Property));
            Assert.Equal(new[] { Resources.Reader_Domain.RulesErrorAreaSelectionEmpty, Resources.Reader_Domain.RulesErrorAreaWellsNotExist }, errors.Take(2).Select(e => e.Message));

            // Two hours of shaking and an hour of shake-off time each fail and name their own
            // property; a default kinetic loop passes.
            Assert.False(rules.Shake(new ShakeStep { ShakeDuration = TimeSpan.FromHours(2) }, out var error));
            Assert.Equal("ShakeDuration", error.Property);
            Assert.False(rules.Shake(new KineticLoopStep { ShakeOffTime = TimeSpan.FromHours(1) }, out error));
            Assert.Equal("ShakeOffTime", error.Property);
            Assert.True(rules.Shake(new KineticLoopStep(), out error));
        }
    }
}
