/*
 * Tests for the reader domain's extension methods, with each test building its own steps, sessions
 * or values and checking results against worked numbers. The covered areas are result-count
 * estimates, centisecond conversion of step timings, step validation against measurement methods
 * and technologies, wavelength counts, multipoint well grids, dispenser tip positions, filter
 * matching, unit strings, severity filtering, formula variable names and result-field relevance.
 * Sessions with a layout come from the ProtocolTests and LayoutTests helpers, so these tests
 * depend on their defaults: a 96-well plate and one sample group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain;
using Xunit;

namespace Brimerel.MIP.Reader.Domain.Tests
{
    public class ExtensionMethodsTests
    {
        [Fact]
        public void ApproxResultCountMultipliesWavelengthsLoopsAndWellsInUse()
        {
            var session = ProtocolTests.NewSession();
            var layout = LayoutTests.Manager(session);
            // The rectangle from (0,0) to (4,1) covers 5 columns by 2 rows, which puts the sample
            // in 10 wells.
            layout.AddSample(layout.GetPlateIds()[0], new WellCoordinate(0, 0), new WellCoordinate(4, 1), layout.SampleGroups.ToList(),
                SampleType.Unknown, "S1", 1, 1, null);
            var loop = ProtocolTests.Add(session.Protocol, new KineticLoopStep { LoopCount = 5 });
            var step = ProtocolTests.Add(session.Protocol, new PhotometricMultiWavelengthMeasurementStep(), loop);
            step.Wavelengths.Add(new PhotometricWavelength { Wavelength = 405 });
            step.Wavelengths.Add(new PhotometricWavelength { Wavelength = 620 });

            // 2 wavelengths × 5 loop rounds × 10 wells in use = 100.
            Assert.Equal(100, session.GetApproxResultCount());

            var area = ProtocolTests.Add(session.Protocol, new AreaDefinitionStep(), loop);
            // After the area step is reordered beside the measurement step, its 3 wells stand in
            // for the 10 sample wells: 2 × 5 × 3 = 30.
            session.Protocol.MoveAfter(step, area, null);
            area.WellLocations.AddRange(session.PlateLayout.GetAllWellLocations().Take(3));
            Assert.Equal(30, session.GetApproxResultCount());
        }

        [Fact]
        public void CentisecondFieldsConvertBothWays()
        {
            var step = new PhotometricFilterMeasurementStep();
            var loop = new KineticLoopStep();

            // 150 centiseconds reads back as 1.5 seconds, as the first assertion shows.
            step.SetFilterIntervalCentiseconds(150);
            step.SetDurationCentiseconds(20);
            loop.SetTotalDurationCentiseconds(6000);

            Assert.Equal(TimeSpan.FromSeconds(1.5), step.FilterInterval);
            Assert.Equal(150, step.GetFilterIntervalCentiseconds());
            Assert.Equal(20, step.GetDurationCentiseconds());
            // A kinetic interval that was never set reads as 0.
            Assert.Equal(0, step.GetKineticIntervalCentiseconds());
            Assert.Equal(6000, loop.GetTotalDurationCentiseconds());
            // Setting a total duration is enough to make the loop time limited.
            Assert.True(loop.IsTimeLimitedLoop());
            // 151 centiseconds lies past the 150-centisecond filter interval set above.
            Assert.False(step.IsInsideFilterInterval(151));
            // Holds even for a whole day when no group interval has been set on the step.
            Assert.True(step.IsInsideGroupInterval(TimeSpan.FromDays(1)));
        }

        [Fact]
        public void StepsAreValidatedAgainstTheInstrumentsMethodsAndTechnologies()
        {
            var filter = new PhotometricFilterMeasurementStep();
            var bottom = new FluorometricMultiWLMeasurementStep { Reading = ReadingType.BelowPlate };
            var fluoroTechnologies = MeasurementTechnologyTypes.FluorometricFilter | MeasurementTechnologyTypes.MonitorMeasurements;

            Assert.True(filter.Validate(MeasurementMethods.Absorbance, MeasurementTechnologyTypes.PhotometricFilter));
            Assert.False(filter.Validate(MeasurementMethods.Fluorometry, MeasurementTechnologyTypes.PhotometricFilter));
            // The same below-plate step is refused under Fluorometry but accepted under
            // BottomReading, with the same technologies.
            Assert.False(bottom.Validate(MeasurementMethods.Fluorometry, fluoroTechnologies));
            Assert.True(bottom.Validate(MeasurementMethods.BottomReading, fluoroTechnologies));
            // A PLC step with this method and technology throws rather than returning false.
            Assert.Throws<ArgumentOutOfRangeException>(() => new PLCMeasurementStep().Validate(MeasurementMethods.Absorbance, MeasurementTechnologyTypes.PhotometricSpectrum));
        }

        [Fact]
        public void WavelengthsAndTheirCountFollowTheStepType()
        {
            var fluoro = new FluorometricMultiWLMeasurementStep();
            fluoro.Wavelengths.Add(new FluorometricWavelengthPair { ExcitationWavelength = 485, EmissionWavelength = 535 });
            var spectrum = new PhotometricSpectrumMeasurementStep { StartWavelength = 400, EndWavelength = 500, StepSize = 10 };
            var lumino = new LuminometricMeasurementStep { Normal = true };

            // The out parameters come emission first, then excitation, which is the reverse of how
            // the pair was filled in.
            fluoro.GetWavelengths(out var emission, out var excitation);

            Assert.Equal((535, 485), (emission.Single(), excitation.Single()));
            // From 400 to 500 in steps of 10 gives 10 wavelengths, not 11.
            Assert.Equal(10, spectrum.GetNumberOfWavelengths());
            Assert.True(spectrum.IsMultiWavelength());
            Assert.Equal(1, lumino.GetNumberOfWavelengths());
            // One excitation/emission pair does not count as multi-wavelength, while the spectrum
            // step does.
            Assert.False(fluoro.IsMultiWavelength());
        }

        [Fact]
        public void MultipointGridsSelectThePointsInsideTheWell()
        {
            var step = new PhotometricFilterMeasurementStep { IsMultipoint = true };

            // A 5 × 5 grid has 25 points; the four corners fall outside the round well, leaving 21
            // selected.
            step.SetMultiPointMeasurementGrid(5, setAllSelected: true);
            Assert.Equal(21, step.WellPoints.Count);
            // Index [0,0] is a corner, so it is not selected.
            Assert.False(step.GetTwoDimensionalWellPointGrid()[0, 0]);
            // An argument of 1 is out of range and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => step.GetTwoDimensionalWellPointGrid(1));

            // Selecting only the origin leaves the centre point (2,2) of the 5 × 5 grid.
            step.SetMultiPointMeasurementGrid(5, setOrigoSelected: true);
            Assert.Equal((2, 2), (step.WellPoints.Single().X, step.WellPoints.Single().Y));

            // Going back to a single point also clears IsMultipoint and shrinks the grid to 1 × 1.
            step.SetSinglePointMeasurement();
            Assert.False(step.IsMultipoint);
            Assert.Equal((1, 1), (step.WellPointsXDimension, step.WellPointsYDimension));
        }

        [Fact]
        public void TipPositionsFiltersUnitsAndSeverities()
        {
            Assert.True(DispenserTipPosition.left.IsValid(InstrumentTipPosition.left_default));
            // Passing false as the second argument makes the same left/left_default pair invalid.
            Assert.False(DispenserTipPosition.left.IsValid(InstrumentTipPosition.left_default, false));
            Assert.False(DispenserTipPosition.Center.IsValid(InstrumentTipPosition.middle));
            // Middle maps to the Ascent right position.
            Assert.Equal(AscentDispenserTipPosition.right, ExtensionMethods.ConvertDispenserTipPositionToAscent(DispenserTipPosition.middle));

            Assert.True(new LuminometricFilter { FilterPosition = 2, Wavelength = 560 }.IsCorresponding(new Filter { Position = 2, Wavelength = 560 }));
            // A bandwidth set on only one side is enough to break the match, even when position
            // and wavelength agree.
            Assert.False(new LuminometricFilter { FilterPosition = 2, Wavelength = 560, Bandwidth = 10 }.IsCorresponding(new Filter { Position = 2, Wavelength = 560 }));

            Assert.Equal("OD", ResultUnit.OD.GetString());
            // NoUnit gives an empty string rather than a label.
            Assert.Equal(string.Empty, ResultUnit.NoUnit.GetString());

            var errors = new List<ValidationError> { new ValidationError { Severity = Severity.Warning }, new ValidationError { Severity = Severity.Error } };
            // Given a warning and an error, only the error is kept.
            Assert.Equal(Severity.Error, errors.TakeSingleMostSevere().Single().Severity);
        }

        [Fact]
        public void VariableNamesFollowTheRulesOfTheirStep()
        {
            // Under the K-times requirements step, an underscore is allowed but a hyphen is not.
            Assert.True(new FormulaVariable { Name = "k_2" }.HasValidName(StepType.CalculationImplKTimesRequirements));
            Assert.False(new FormulaVariable { Name = "k-2" }.HasValidName(StepType.CalculationImplKTimesRequirements));
            // Per-plate variables allow a leading digit and non-ASCII letters, but not a leading
            // underscore.
            Assert.True(new FormulaVariable { Name = "2Größe" }.HasValidName(StepType.DeclareVariablePerPlate));
            Assert.False(new FormulaVariable { Name = "_x" }.HasValidName(StepType.DeclareVariablePerPlate));
            // Name rules are not implemented for Formula steps, so the check throws.
            Assert.Throws<NotImplementedException>(() => new FormulaVariable { Name = "x" }.HasValidName(StepType.Formula));
        }

        [Fact]
        public void ResultFieldIsRelevantWhenTheSourceStepHasAFieldBesideTheValue()
        {
            // The step yields a concentration besides the plain value, so the variable's choice of
            // field matters.
            var step = new BlankSubtractionStep { ResultFields = { ResultField.Value, ResultField.Concentration } };

            Assert.True(new FormulaVariable { DataSourceStep = step }.IsResultFieldRelevant());
            // With only Value there is nothing to choose between, so the field is not relevant.
            Assert.False(new BlankSubtractionStep { ResultFields = { ResultField.Value } }.IsResultFieldRelevant());
        }
    }
}
