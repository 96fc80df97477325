/*
 * Tests Diff and Extract on reader domain entities. Diff compares an entity with another of the
 * same type, or with null, and returns named differences, an owned collection appearing as one
 * difference that holds a child per changed item; Extract lists an entity's properties, nesting
 * owned children the same way. The tests pin the names, the values, the order and the cases where
 * nothing or an exception comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain;
using Brimerel.MIP.Reader.Domain.Resources;
using Xunit;

namespace Brimerel.MIP.Reader.Domain.Tests
{
    public class AuditTrailTests
    {
        /// <summary>
        /// Two filters of which only the one at position 2 takes the given wavelength, so two such
        /// steps differ in a single nested value.
        /// </summary>
        private static PhotometricFilterMeasurementStep FilterStep(int wavelength)
        {
            var step = new PhotometricFilterMeasurementStep { Name = "Absorbance 1" };
            step.Filters.Add(new PhotometricFilter { FilterPosition = 1, Wavelength = 620 });
            step.Filters.Add(new PhotometricFilter { FilterPosition = 2, Wavelength = wavelength });
            return step;
        }

        [Fact]
        public void StepsDifferingInOneFilterWavelengthGiveOneFiltersDifferenceHoldingTheWavelength()
        {
            var diff = FilterStep(405).Diff(FilterStep(450));

            // The change surfaces three levels deep: Filters, then the changed filter, then its
            // Wavelength, with Value from the step Diff is called on and OtherValue from the
            // argument.
            var filters = Assert.Single(diff);
            Assert.Equal("Filters", filters.Name);
            var filter = Assert.Single(filters.Properties);
            var wavelength = Assert.Single(filter.Properties);
            Assert.Equal("Wavelength", wavelength.Name);
            Assert.Equal(405, wavelength.Value);
            Assert.Equal(450, wavelength.OtherValue);
            Assert.Empty(FilterStep(405).Diff(FilterStep(405)));
        }

        [Fact]
        public void KineticLoopsDifferingOnlyInLoopCountGiveOneDifference()
        {
            // A null on the other side is a change too, reported with a null OtherValue.
            var other = new KineticLoopStep { LoopCount = null };

            var diff = new KineticLoopStep { LoopCount = 3 }.Diff(other);

            var loopCount = Assert.Single(diff);
            Assert.Equal("LoopCount", loopCount.Name);
            Assert.Equal(3, loopCount.Value);
            Assert.Null(loopCount.OtherValue);
        }

        [Fact]
        public void DiffWithAnotherTypeIsRefused()
        {
            // Entities of different types are refused with ArgumentException, for steps and for
            // other entities alike.
            Assert.Throws<ArgumentException>(() => FilterStep(405).Diff(new KineticLoopStep()));
            Assert.Throws<ArgumentException>(() => new PhotometricFilter().Diff(new WellGridPoint()));
        }

        [Fact]
        public void DiffWithNullListsTheOwnedCollectionsThatAreNotEmpty()
        {
            var step = FilterStep(405);

            // Against null only the owned collections that hold items are listed, here Filters
            // with its two filters; the step's Name is not, and a step without filters gives
            // nothing.
            var diff = step.Diff(null);

            Assert.Equal(new[] { "Filters" }, diff.Select(d => d.Name));
            Assert.Equal(2, diff[0].Properties.Count);
            Assert.Empty(new PhotometricFilterMeasurementStep().Diff(null));
        }

        [Fact]
        public void ExtractListsTheBaseClassPropertiesFirstAndTheOwnedChildren()
        {
            var properties = FilterStep(405).Extract();

            // Name, from a base class, comes first and WellPoints before Filters; the filter at
            // index 1 is the position 2 one, holding 405.
            Assert.Equal("Name", properties.First().Name);
            Assert.True(properties.ToList().FindIndex(p => p.Name == "WellPoints") < properties.ToList().FindIndex(p => p.Name == "Filters"));
            var filters = properties.Single(p => p.Name == "Filters");
            Assert.Equal(2, filters.Properties.Count);
            Assert.Equal(405, filters.Properties[1].Properties.Single(p => p.Name == "Wavelength").Value);
        }

        [Fact]
        public void ReferencedEntitiesAreComparedByIdentity()
        {
            var id = Guid.NewGuid();
            var variable = new FormulaVariable { Sample = new Sample { Id = id, Name = "S1" } };

            // A referenced Sample counts as changed only when its Id differs: a rename gives no
            // difference, a new Id with the same name gives one named Sample.
            Assert.Empty(variable.Diff(new FormulaVariable { Sample = new Sample { Id = id, Name = "Renamed" } }));
            Assert.Equal("Sample", Assert.Single(variable.Diff(new FormulaVariable { Sample = new Sample { Id = Guid.NewGuid(), Name = "S1" } })).Name);
        }

        [Fact]
        public void QcItemsAndParallelLineStepsReportEachChangeUnderTheNameExtractGivesIt()
        {
            var item = new QCItem { Comparison = QCComparison.Between, YFactor = "[S1]", OrderItems = { new QCOrderItem { OrderNumber = 1, Item = "S1" } } };
            var other = new QCItem { Comparison = QCComparison.Within, YFactor = "[S2]", OrderItems = { new QCOrderItem { OrderNumber = 1, Item = "S2" } } };

            // Changed properties come in the order Comparison, YFactor, OrderItems.
            Assert.Equal(new[] { "Comparison", "YFactor", "OrderItems" }, item.Diff(other).Select(d => d.Name));
            Assert.Equal("[S1]", item.Extract().Single(p => p.Name == "YFactor").Value);
            // Two research data references with different ids give one difference, whose name
            // Extract also uses.
            var step = new ParallelLineAnalysisStep { ResearchData = new ReductionStep { Id = Guid.NewGuid() } };
            var name = Assert.Single(step.Diff(new ParallelLineAnalysisStep { ResearchData = new ReductionStep { Id = Guid.NewGuid() } })).Name;
            Assert.Contains(step.Extract(), p => p.Name == name);
            Assert.Equal("QCOrderItem", new QCOrderItem().Name);
        }

        [Fact]
        public void FiltersLimitsAndGraphSettingsReportEachChangeUnderTheNameExtractGivesIt()
        {
            // Expects exactly one difference and a property of that same name among what Extract
            // returns.
            void ChangeIsExtractedUnderItsName(IExtendedEntity entity, IExtendedEntity other)
            {
                var name = Assert.Single(entity.Diff(other)).Name;
                Assert.Contains(entity.Extract(), p => p.Name == name);
            }

            ChangeIsExtractedUnderItsName(new LuminometricFilter { Name = "Lum" }, new LuminometricFilter { Name = "Lum 2" });
            ChangeIsExtractedUnderItsName(new TRFFilter { Name = "Eu" }, new TRFFilter { Name = "Tb" });
            ChangeIsExtractedUnderItsName(new FluorometricFilterPair { Name = "FITC" }, new FluorometricFilterPair { Name = "GFP" });
            ChangeIsExtractedUnderItsName(new CutoffLimit { OrderNum = 1 }, new CutoffLimit { OrderNum = 2 });
            ChangeIsExtractedUnderItsName(new CurveFitGraphSetting { SampleGroup = new SampleGroup { Id = Guid.NewGuid() } },
                new CurveFitGraphSetting { SampleGroup = new SampleGroup { Id = Guid.NewGuid() } });
        }

        [Fact]
        public void ResourcesAreEmbedded()
        {
            // Reading the string through the generated resource class shows the resources are
            // built into the assembly.
            Assert.Equal("Microplate", Reader_Domain.DefaultPlateName);
        }
    }
}
