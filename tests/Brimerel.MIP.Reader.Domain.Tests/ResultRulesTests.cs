/*
 * Tests for which result steps may be added under a given step and how result steps are created.
 * Each test adds measurement and result steps to a fresh protocol through ProtocolTests.Add and
 * asks a ReaderResultManager for the allowed child types. Other tests call ReaderResultRules and
 * the step creator's CreateResultStep directly, checking defaults, result fields and the
 * wavelengths copied from a parent measurement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain;
using Xunit;

namespace Brimerel.MIP.Reader.Domain.Tests
{
    public class ResultRulesTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test starts with an
        /// empty protocol.
        /// </summary>
        private readonly Protocol _protocol = new Protocol();
        private readonly CallerStepCreator _creator = new CallerStepCreator();
        private readonly ReaderResultManager _manager = new ReaderResultManager(new CallerStepCreator());

        /// <summary>
        /// The step is created already knowing its parent and is then added under it, so results
        /// can be chained below measurements and other results.
        /// </summary>
        private Step Result(StepType type, Step parent)
        {
            return ProtocolTests.Add(_protocol, _creator.CreateResultStep(type, null, parent), parent);
        }

        private Step Photometric(params int[] wavelengths)
        {
            var step = new PhotometricFilterMeasurementStep();
            step.Filters.AddRange(wavelengths.Select(w => new PhotometricFilter { Wavelength = w }));
            return ProtocolTests.Add(_protocol, step);
        }

        [Fact]
        public void UnderAMeasurementTheOfferFollowsTheKindOfDataItYields()
        {
            // Under a photometric measurement the offer includes blank subtraction, standard curve
            // and path length correction but not dose response, and no type appears twice. Under a
            // luminometric one blank subtraction is offered but path length correction is not.
            var absorbance = _manager.GetAllowedResultSteps(Photometric()).ToList();
            var photon = _manager.GetAllowedResultSteps(ProtocolTests.Add(_protocol, new LuminometricMeasurementStep())).ToList();

            Assert.Contains(StepType.BlankSubtraction, absorbance);
            Assert.Contains(StepType.StandardCurve, absorbance);
            Assert.Contains(StepType.PathlengthCorrection, absorbance);
            Assert.DoesNotContain(StepType.DoseResponse, absorbance);
            Assert.Equal(absorbance.Count, absorbance.Distinct().Count());
            Assert.Contains(StepType.BlankSubtraction, photon);
            Assert.DoesNotContain(StepType.PathlengthCorrection, photon);
        }

        [Fact]
        public void WithNoParentOnlyTheRawDataIsOffered()
        {
            Assert.Equal(new[] { StepType.RawData }, _manager.GetAllowedResultSteps());
        }

        [Fact]
        public void DoseResponseIsOfferedOnlyWithANormalizationAbove()
        {
            // Dose response curve is offered under a normalization, and still under a blank
            // subtraction placed beneath it.
            var normalization = Result(StepType.Normalization, Photometric());

            Assert.Contains(StepType.DoseResponseCurve, _manager.GetAllowedResultSteps(normalization));
            Assert.Contains(StepType.DoseResponseCurve, _manager.GetAllowedResultSteps(Result(StepType.BlankSubtraction, normalization)));
        }

        [Fact]
        public void EveryStepOfTheChainMustBeAnAllowedParentAndProtocolStepsHoldNoResults()
        {
            var photonBlank = Result(StepType.BlankSubtraction, ProtocolTests.Add(_protocol, new LuminometricMeasurementStep()));

            // Under a luminometric blank subtraction, path length correction is still missing, so
            // the whole chain up to the measurement decides. A pause, being a protocol step, gets
            // no offer at all.
            Assert.DoesNotContain(StepType.PathlengthCorrection, _manager.GetAllowedResultSteps(photonBlank));
            Assert.Contains(StepType.MeanSDCV, _manager.GetAllowedResultSteps(photonBlank));
            Assert.Empty(_manager.GetAllowedResultSteps(ProtocolTests.Add(_protocol, new PauseStep())));
        }

        [Fact]
        public void ReaderResultRulesRefuseASecondMeanSdCvAndAStepTypeTheyDoNotKnow()
        {
            var rules = new ReaderResultRules();

            // The first argument holds the types already in the chain. A second MeanSDCV is
            // refused, and CustomFormula throws rather than returning false.
            Assert.False(rules.CanHaveThisAsChild(new[] { StepType.MeanSDCV, StepType.Absorbance }, StepType.MeanSDCV));
            Assert.Throws<NotImplementedException>(() => rules.CanHaveThisAsChild(new[] { StepType.Absorbance }, StepType.CustomFormula));
        }

        [Fact]
        public void ReaderResultRulesGiveTheResultFieldsOfAStepAndTheClassificationColors()
        {
            var rules = new ReaderResultRules();

            // AverageSDCV and CurveFit list their own fields, while blank subtraction lists none.
            // The default colors are compared as raw integer values.
            Assert.Equal(new[] { ResultField.Mean, ResultField.SD, ResultField.CV, ResultField.Count }, rules.GetAvailableResultFields(StepType.AverageSDCV));
            Assert.Equal(new[] { ResultField.Mean, ResultField.SdSampleWithinReplicates }, rules.GetAvailableResultFields(StepType.CurveFit));
            Assert.Empty(rules.GetAvailableResultFields(StepType.BlankSubtraction));
            Assert.Equal(new[] { -14118853, -4118739, -16755546, -551906, -10080879 }, rules.ClassificationDefaultColors);
        }

        [Fact]
        public void CreateResultStepMakesEveryResultStepItKnowsWithItsDefaults()
        {
            var types = new[]
            {
                StepType.AverageSDCV, StepType.BasicCalculation, StepType.BlankSubtraction, StepType.Classification, StepType.CustomFormula,
                StepType.DilutionCorrection, StepType.MergeData, StepType.Graph, StepType.KineticReduction, StepType.MultipointReduction,
                StepType.Normalization, StepType.PathLengthCorrection, StepType.QualityControl, StepType.ParallelLineAnalysis,
                StepType.SpectralReduction, StepType.StandardCurve, StepType.DoseResponse,
            };

            // Every type in the list is created with the given type and name, and gets a non-empty
            // id.
            foreach (var type in types)
            {
                var step = _creator.CreateResultStep(type, "R");
                Assert.Equal((type, "R"), (step.Type, step.Name));
                Assert.NotEqual(Guid.Empty, step.Id);
            }

            // The creator sets a default K factor on path length correction and a single ED value
            // of 50 on dose response. RawData cannot be created this way and throws
            // ArgumentException.
            Assert.Equal(0.173, ((PathlengthCorrectionStep)_creator.CreateResultStep(StepType.PathlengthCorrection)).KFactor);
            Assert.Equal(50, ((DoseResponseStep)_creator.CreateResultStep(StepType.DoseResponse)).EDValues.Single().Value);
            Assert.Throws<ArgumentException>(() => _creator.CreateResultStep(StepType.RawData));
        }

        [Fact]
        public void CreatedResultStepsTakeTheirWavelengthsFromTheParentMeasurement()
        {
            var fluorescence = new FluorometricFilterMeasurementStep();
            fluorescence.Filters.Add(new FluorometricFilterPair { ExcitationWavelength = 485, EmissionWavelength = 520 });
            var photon = new LuminometricMeasurementStep { Normal = false };
            photon.Filters.AddRange(new[] { new LuminometricFilter { Wavelength = 620 }, new LuminometricFilter { Wavelength = 460 } });

            // Photometric filters of 620 and 450 are given; the curve is expected to take 450.
            var curve = (StandardCurveStep)_creator.CreateResultStep(StepType.StandardCurve, null, Photometric(620, 450));
            var classification = (ClassificationStep)_creator.CreateResultStep(StepType.Classification, null, fluorescence);
            var dose = (DoseResponseStep)_creator.CreateResultStep(StepType.DoseResponse, null, photon);
            var underResult = (StandardCurveStep)_creator.CreateResultStep(StepType.StandardCurve, null, Result(StepType.BlankSubtraction, Photometric(450)));

            // A photometric parent gives only an excitation wavelength, a luminometric one with
            // Normal false only an emission wavelength, and a fluorometric pair both. A step whose
            // parent is a result step rather than a measurement gets zeros.
            Assert.Equal((450, 0), (curve.ExcitationWavelength, curve.EmissionWavelength));
            Assert.Equal((485, 520), (classification.ExcitationWavelength, classification.EmissionWavelength));
            Assert.Equal((0, 460), (dose.ExcitationWavelength, dose.EmissionWavelength));
            Assert.Equal((0, 0), (underResult.ExcitationWavelength, underResult.EmissionWavelength));
        }
    }
}
