/*
 * Tests the dispense volume checks and the multipoint geometry. CumulativeDispenseCalculator sums
 * the volumes of a session's dispense steps per well, a top-level step reaching every well and one
 * inside an area only that area's wells, and weighs the sums against each plate template's well
 * volume; CumulativeDispenseCalculatorPlate does the same for one plate.
 * MultipointDistanceCalculator gives the spacing of measuring points in a well and converts
 * between a point's column and row and its offset from the well centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;
using Xunit;

namespace Brimerel.MIP.Reader.Domain.Tests
{
    public class DispenseAndMultipointTests
    {
        /// <summary>
        /// A session on LayoutTests' Template96 with a well volume of 300 and an empty protocol.
        /// </summary>
        private static Session NewSession()
        {
            var template = LayoutTests.Template96();
            template.WellVolume = 300;
            var session = LayoutTests.NewSession(template);
            session.Protocol = new Protocol();
            return session;
        }

        private static DispenseStep Dispense(Session session, int volume, Step parent = null)
        {
            return ProtocolTests.Add(session.Protocol, new DispenseStep { Volume = volume }, parent);
        }

        /// <summary>
        /// The point count is the ninth dimension and min and max the last two arguments; the
        /// geometry 1440, 240, 640 is the one the direct GetPointDistance calls take, so both
        /// routes give 160.
        /// </summary>
        private static MeasurementParameterContainer Parms(IProtocolStep step, uint points = 3, uint min = 0, uint max = 2000)
        {
            var dimensions = new PlateDimensions(PlateTemplateType.Plate, 12, 8, 1438, 1124, 11338, 7424, 1, 1, points, 640, 1440, 240, 0);
            return new MeasurementParameterContainer(step, 0, 0, dimensions, 0, Guid.Empty, new List<Point2D>(), 0, false, 0, null, null, 0, min, max);
        }

        private static MeasurementStep BottomReading()
        {
            // Read below the plate, the only reading the bottom-reading calculation accepts in
            // these tests.
            return new FluorometricMultiWLMeasurementStep { Reading = ReadingType.BelowPlate };
        }

        [Fact]
        public void TwoTopLevelDispensesFillEveryWellAndOverflowBelowTheirSum()
        {
            var session = NewSession();
            Dispense(session, 100);
            Dispense(session, 150);

            var calculator = new CumulativeDispenseCalculator(session);
            // 100 plus 150 is 250 in every well, under the 300 the wells hold, leaving 50 free.
            Assert.False(calculator.OverFlow);
            Assert.All(Assert.Single(calculator.GetCumulativeVolumes()).Cast<uint?>(), v => Assert.Equal(250u, v));
            Assert.False(CumulativeDispenseCalculator.IsOverflow(session));
            Assert.Equal(50u, CumulativeDispenseCalculator.GetFreeVolume(session));

            // In these numbers the second argument acts as a percentage of the well volume: 80 of
            // 300 is 240, which 250 exceeds, so the check overflows and the free volume stops at 0
            // instead of going negative.
            Assert.True(CumulativeDispenseCalculator.IsOverflow(session, 80));
            calculator.CalculateVolumes(session, 80);
            Assert.True(calculator.OverFlow);
            Assert.Equal(0u, CumulativeDispenseCalculator.GetFreeVolume(session, 80));
        }

        [Fact]
        public void FreeVolumeLeavesOutTheGivenDispenseStep()
        {
            var session = NewSession();
            Dispense(session, 100);
            var changed = Dispense(session, 150);

            // Leaving out the 150 step, 240 less the remaining 100 gives 140.
            Assert.Equal(140u, CumulativeDispenseCalculator.GetFreeVolume(session, 80, changed));
        }

        [Fact]
        public void OverflowOnAnyPlateIsReportedThoughALaterPlateHasRoom()
        {
            var session = NewSession();
            // A well volume of 100 on the first plate against 300 on the second: a 150 dispense
            // overflows the first, and one overflowing plate is enough.
            session.PlateLayout.Plates[0].PlateTemplate.WellVolume = 100;
            var big = new Plate { Id = Guid.NewGuid(), PlateNumber = 1, PlateTemplate = LayoutTests.Template96() };
            big.PlateTemplate.WellVolume = 300;
            big.CreateWells();
            session.PlateLayout.Plates.Add(big);
            Dispense(session, 150);

            Assert.True(new CumulativeDispenseCalculator(session).OverFlow);

            session.Protocol = new Protocol();
            var area = ProtocolTests.Add(session.Protocol, new AreaDefinitionStep());
            // The area spans one well on each plate, so its dispense still reaches the small
            // plate; raising that plate to 200 makes 150 fit and clears both checks.
            area.WellLocations.Add(new WellLocation { Plate = session.PlateLayout.Plates[0], Coordinate = new WellCoordinate(0, 0) });
            area.WellLocations.Add(new WellLocation { Plate = big, Coordinate = new WellCoordinate(0, 0) });
            Dispense(session, 150, area);

            Assert.True(CumulativeDispenseCalculator.IsOverflow(session));
            Assert.True(new CumulativeDispenseCalculator(session).OverFlow);
            session.PlateLayout.Plates[0].PlateTemplate.WellVolume = 200;
            Assert.False(CumulativeDispenseCalculator.IsOverflow(session));
            Assert.False(new CumulativeDispenseCalculator(session).OverFlow);
        }

        [Fact]
        public void DispenseInsideAnAreaFillsOnlyTheAreasWells()
        {
            var session = NewSession();
            var plate = session.PlateLayout.Plates[0];
            var area = ProtocolTests.Add(session.Protocol, new AreaDefinitionStep());
            area.WellLocations.Add(new WellLocation { Plate = plate, Coordinate = new WellCoordinate(0, 0) });
            area.WellLocations.Add(new WellLocation { Plate = plate, Coordinate = new WellCoordinate(1, 0) });
            var inArea = Dispense(session, 100, area);
            Dispense(session, 50);

            var volumes = new CumulativeDispenseCalculator(session).GetCumulativeVolumes().Single();
            // The two area wells get 100 plus the top-level 50, the well outside only 50.
            Assert.Equal(new uint?[] { 150, 150, 50 }, new[] { volumes[0, 0], volumes[1, 0], volumes[2, 0] });

            // Free volume follows the fullest well: 300 less 150 is 150, and leaving out the
            // area's 100 gives 300 less 50, 250.
            Assert.Equal(150u, CumulativeDispenseCalculator.GetFreeVolume(session));
            Assert.Equal(250u, CumulativeDispenseCalculator.GetFreeVolume(session, 100, inArea));
        }

        [Fact]
        public void SessionWithoutDispenseStepsHasNoVolumesAndTheWholeWellFree()
        {
            var session = NewSession();

            Assert.False(CumulativeDispenseCalculator.IsOverflow(session));
            // No dispense steps means no volume grids and the whole 240 free at 80; a calculator
            // made without a session throws exactly Exception.
            Assert.Empty(new CumulativeDispenseCalculator(session).GetCumulativeVolumes());
            Assert.Equal(240u, CumulativeDispenseCalculator.GetFreeVolume(session, 80));
            Assert.Throws<Exception>(() => new CumulativeDispenseCalculator().GetCumulativeVolumes());
        }

        [Fact]
        public void DispenseStepAmountIsAllowedWhereTheParentHoldsMoreThanTheLimit()
        {
            var session = NewSession();
            var loop = ProtocolTests.Add(session.Protocol, new AreaDefinitionStep());
            Dispense(session, 10, loop);
            Dispense(session, 10, loop);

            // With two dispense steps under the area, a limit of 2 gives false while the default
            // limit allows them.
            Assert.True(CumulativeDispenseCalculator.IsDispenseStepAmountAllowed(session, loop));
            Assert.False(CumulativeDispenseCalculator.IsDispenseStepAmountAllowed(session, loop, 2));
        }

        [Fact]
        public void PlateDispensesIntoTheWellsWithContentOrTheGivenWell()
        {
            var plate = NewSession().PlateLayout.Plates[0];
            // Only well (2,3) has content, so a dispense without a coordinate fills just that
            // well.
            plate.Wells.Single(w => w.WellLocationX == 2 && w.WellLocationY == 3).Replicate = new ReaderReplicate();
            var calculator = new CumulativeDispenseCalculatorPlate(plate);

            // The numbers fit a usable volume of 240 per well: 240 less the 100 in (2,3) leaves
            // 140 for the plate, 240 less the 40 in (0,0) leaves 200, and the 500 sent to (12,0)
            // changes neither.
            Assert.True(calculator.Dispense(100));
            Assert.True(calculator.Dispense(new WellCoordinate(0, 0), 40));
            Assert.True(calculator.Dispense(new WellCoordinate(12, 0), 500));
            Assert.Equal(100u, calculator.GetDispensedVolume(2, 3));
            Assert.Equal(40u, calculator.GetDispensedVolume(0, 0));
            // A well with neither content nor dispense reports null, and a location on another
            // plate gets no free volume.
            Assert.Null(calculator.GetDispensedVolume(5, 5));
            Assert.Equal(140u, calculator.GetFreeVolume());

            var elsewhere = new WellLocation { Plate = new Plate { Id = Guid.NewGuid() }, Coordinate = new WellCoordinate(0, 0) };
            Assert.Null(calculator.GetFreeVolume(new[] { elsewhere }));
            Assert.Equal(200u, calculator.GetFreeVolume(new[] { new WellLocation { Plate = plate, Coordinate = new WellCoordinate(0, 0) } }));

            // 100 plus 141 is 241, over 240, so the dispense is refused, the plate is marked
            // overflowing and its free volume drops to 0.
            Assert.False(calculator.Dispense(new WellCoordinate(2, 3), 141));
            Assert.True(calculator.IsOverflow);
            Assert.Equal(0u, calculator.GetFreeVolume());

            plate.Wells.Single(w => w.WellLocationX == 5 && w.WellLocationY == 3).Replicate = new ReaderReplicate();
            var stopping = new CumulativeDispenseCalculatorPlate(plate);
            // With (2,3) at 200 another 100 does not fit, so the dispense to every well with
            // content fails and (5,3) ends at 0, not 100.
            stopping.Dispense(new WellCoordinate(2, 3), 200);
            Assert.False(stopping.Dispense(100));
            Assert.Equal(0u, stopping.GetDispensedVolume(5, 3));
        }

        [Fact]
        public void BottomReadingPointDistanceComesFromTheWellGeometry()
        {
            // The same geometry gives 160 whether passed as numbers or in a parameter container; a
            // single point gives 1, not 0.
            Assert.Equal(160u, MultipointDistanceCalculator.GetPointDistance(3, 0, 1440, 240, 640, 0, 2000));
            Assert.Equal(160u, MultipointDistanceCalculator.GetPointDistance(Parms(BottomReading())));
            Assert.Equal(1u, MultipointDistanceCalculator.GetPointDistance(1, 0, 1440, 240, 640));
        }

        [Fact]
        public void BottomReadingRefusesOtherStepsAndDistancesOutOfRange()
        {
            // Null, a dispense step and a measurement step not read below the plate are refused; a
            // minimum of 1300 or a maximum of 1100 makes the same geometry fail with the too small
            // and Too far messages.
            Assert.Throws<ArgumentNullException>(() => MultipointDistanceCalculator.GetPointDistance(null));
            Assert.Throws<ArgumentException>(() => MultipointDistanceCalculator.GetPointDistance(Parms(new DispenseStep())));
            Assert.Throws<ArgumentException>(() => MultipointDistanceCalculator.GetPointDistance(Parms(new FluorometricMultiWLMeasurementStep())));
            Assert.Contains("too small", Assert.Throws<ArgumentException>(() => MultipointDistanceCalculator.GetPointDistance(Parms(BottomReading(), min: 1300))).Message);
            Assert.Contains("Too far", Assert.Throws<ArgumentException>(() => MultipointDistanceCalculator.GetPointDistance(Parms(BottomReading(), max: 1100))).Message);
        }

        [Fact]
        public void BeamPointDistanceDependsOnTheBeamType()
        {
            // For one geometry the beam decides the spacing: Round 136, Bar 186 and Normal 290,
            // the same 290 the FluoroSpot calculation gives for 640 and 3 points.
            Assert.Equal(136u, MultipointDistanceCalculator.GetPointDistance(BeamType.Round, 3, 1440, 240, 640));
            Assert.Equal(186u, MultipointDistanceCalculator.GetPointDistance(BeamType.Bar, 3, 1440, 240, 640));
            Assert.Equal(290u, MultipointDistanceCalculator.GetPointDistance(BeamType.Normal, 3, 1440, 240, 640));
        }

        [Fact]
        public void FluoroSpotPointDistanceSpreadsTheWellLessItsMarginOverThePoints()
        {
            Assert.Equal(290u, MultipointDistanceCalculator.CalculatePointDistanceFluorospotEquivalentMeasurement(640, 3));
            Assert.Equal(1u, MultipointDistanceCalculator.CalculatePointDistanceFluorospotEquivalentMeasurement(640, 1));
        }

        [Fact]
        public void WellPointCoordinatesGoFromTheGridToTheCentreAndBack()
        {
            // An offset is (index less (points less 1) / 2) times the distance: column 0 of 3 at
            // 160 is -160 and row 2 is +160; with 4 points at 100, column 0 is -150 and row 3
            // +150. Transforming back gives (0,2), or (0,0) with rows counted from the bottom
            // left.
            Assert.True(MultipointDistanceCalculator.CalculateWellPointCoordinates(160, 3, 0, 2, out var x, out var y));
            Assert.Equal((-160, 160), (x, y));
            Assert.True(MultipointDistanceCalculator.TransformCoordinates(3, 160, x, y, out var column, out var row));
            Assert.Equal((0u, 2u), (column, row));
            Assert.True(MultipointDistanceCalculator.TransformCoordinates(3, 160, x, y, out column, out row, origoBottomLeft: true));
            Assert.Equal((0u, 0u), (column, row));

            // The container's geometry gives a distance of 160, so column 2, row 1 is (160, 0).
            Assert.True(MultipointDistanceCalculator.CalculateWellPointCoordinates(Parms(BottomReading()), 2, 1, out x, out y));
            Assert.Equal((160, 0), (x, y));
            Assert.True(MultipointDistanceCalculator.CalculateWellPointCoordinates(100, 4, 0, 3, out x, out y));
            Assert.Equal((-150, 150), (x, y));
        }

        [Fact]
        public void WellPointCoordinatesOffTheGridAreRefused()
        {
            // An offset of 100 lies between grid points and throws; 320 is a whole step past
            // column 2 and returns false, as does row 3 of 3.
            Assert.Throws<ArgumentException>(() => MultipointDistanceCalculator.TransformCoordinates(3, 160, 100, 0, out _, out _));
            Assert.False(MultipointDistanceCalculator.TransformCoordinates(3, 160, 320, 0, out _, out _));
            Assert.False(MultipointDistanceCalculator.CalculateWellPointCoordinates(Parms(BottomReading()), 0, 3, out _, out _));

            // With a single point any column and row, even 7, lands on the centre, and a dispense
            // step is accepted.
            Assert.True(MultipointDistanceCalculator.CalculateWellPointCoordinates(Parms(new DispenseStep(), points: 1), 7, 7, out var x, out var y));
            Assert.Equal((0, 0), (x, y));
        }
    }
}
