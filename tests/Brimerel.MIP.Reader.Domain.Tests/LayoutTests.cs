/*
 * Tests for building plate layouts from templates and editing them through LayoutManager. They
 * cover plates, sample groups, samples, replicates, specific and assay blanks, template changes,
 * executed sessions, and state snapshots. The file also tests PlateLayoutData well selection, the
 * ReaderSnake movement orders and the ReaderCommonHelpers naming functions. Template96, NewSession
 * and Manager are shared with other test classes: a session gets its layout from a template, and
 * Manager binds a LayoutManager to that session before any other call. Each test makes a fresh
 * session, so no state carries over between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain;
using Xunit;

namespace Brimerel.MIP.Reader.Domain.Tests
{
    public class LayoutTests
    {
        /// <summary>
        /// A 12 × 8 template whose product id defaults to 1510, the same id that NewSession gives
        /// the instrument; any other id makes the template unselectable for that instrument.
        /// </summary>
        internal static PlateTemplate Template96(int productId = 1510)
        {
            var template = new PlateTemplate
            {
                Id = Guid.NewGuid(), Name = "96 well", WellCountX = 12, WellCountY = 8, WellA1PositionX = 14.38m, WellA1PositionY = 11.24m,
                WellSpacing = 9m, WellBottomDiameter = 6.4m, WellDepth = 10.9m, PhysicalSizeZ = 14.6m, WellDiameterPointCount = 5,
            };
            template.InstrumentTypes.Add(new InstrumentType { Id = Guid.NewGuid(), ProductId = productId });
            return template;
        }

        internal static Session NewSession(PlateTemplate template = null)
        {
            var layout = new PlateLayout();
            // The layout is filled from the template before the session exists, so every session
            // starts with one full plate.
            layout.CreatePlateLayoutForTemplate(template ?? Template96());
            var instrument = new Instrument { InstrumentType = new InstrumentType { ProductId = 1510 } };
            return new Session { Id = Guid.NewGuid(), PlateLayout = layout, Instrument = instrument };
        }

        internal static LayoutManager Manager(Session session)
        {
            var manager = new LayoutManager();
            // Every manager operation in these tests acts on the layout of the session bound here.
            manager.SetSession(session);
            return manager;
        }

        private static Sample AddUnknown(LayoutManager manager, string name, int x0, int y0, int x1, int y1, bool blank = false)
        {
            // Adds an unknown sample over the rectangle between the two corners, in the first
            // sample group only. When blank is true, its specific blank goes to (11,7), which is
            // well H12 on the 96-well plate.
            return manager.AddSample(manager.GetPlateIds()[0], new WellCoordinate(x0, y0), new WellCoordinate(x1, y1),
                manager.SampleGroups.Take(1).ToList(), SampleType.Unknown, name, 1m, 1m, "ug", blank, blank ? new WellCoordinate(11, 7) : null);
        }

        [Fact]
        public void CreatePlateLayoutForTemplateMakesOneGroupAndOneFullPlate()
        {
            var layout = new PlateLayout();
            layout.CreatePlateLayoutForTemplate(Template96());

            Assert.Equal("Sample group", Assert.Single(layout.SampleGroups).Name);
            var plate = Assert.Single(layout.Plates);
            Assert.Equal("Microplate", plate.Name);
            // Counting distinct (x, y) pairs confirms that each of the 12 × 8 positions exists
            // once.
            Assert.Equal(96, plate.Wells.Select(w => (w.WellLocationX, w.WellLocationY)).Distinct().Count());

            var cuvettes = new PlateLayout();
            // A cuvette template names its single plate "Cuvette" instead of "Microplate".
            cuvettes.CreatePlateLayoutForTemplate(new PlateTemplate { Type = PlateTemplateType.Cuvette, WellCountX = 1, WellCountY = 1 });
            Assert.Equal("Cuvette", cuvettes.Plates[0].Name);
        }

        [Fact]
        public void PlatesAreAddedRenamedAndDeletedWithConsecutiveNumbers()
        {
            var manager = Manager(NewSession());
            var first = manager.GetPlateIds()[0];

            var second = manager.AddPlate();
            var third = manager.AddPlate();
            Assert.Equal(new[] { "Microplate", "Microplate 1", "Microplate 2" }, manager.Plates.Select(p => p.Name));
            // Renaming to a name already held by another plate is refused.
            Assert.False(manager.SetPlateName(third, "Microplate 1"));
            Assert.True(manager.SetPlateName(third, "Last"));

            Assert.True(manager.DeletePlate(second));
            // Deleting the middle plate renumbers the remaining plates consecutively from 0, so
            // the third plate moves to index 1.
            Assert.Equal(new[] { 0, 1 }, manager.Plates.Select(p => p.PlateNumber));
            Assert.Equal(third, manager.GetPlate(1).Id);

            manager.DeletePlate(first);
            manager.DeletePlate(third);
            // Deleting every plate still leaves one fresh, full plate of 96 wells.
            var fresh = Assert.Single(manager.Plates);
            Assert.Equal(96, fresh.Wells.Count);
        }

        [Fact]
        public void SampleGroupsAreAddedAndOnlyUnusedOnesRemoved()
        {
            var manager = Manager(NewSession());
            var defaultGroup = manager.SampleGroups.Single();

            var id = manager.AddSampleGroup("Group 2");
            // A duplicate group name is refused by returning Guid.Empty rather than throwing.
            Assert.Equal(Guid.Empty, manager.AddSampleGroup("Group 2"));
            AddUnknown(manager, "S1", 0, 0, 0, 0);

            // The default group now holds S1, so it cannot be removed; the unused "Group 2" can,
            // but only once.
            Assert.False(manager.RemoveSampleGroup(defaultGroup.Id));
            Assert.True(manager.RemoveSampleGroup(id));
            Assert.False(manager.RemoveSampleGroup(id));
        }

        [Fact]
        public void SamplesFillARectangleWithOneReplicatePerWellAndTheirSpecificBlank()
        {
            var manager = Manager(NewSession());

            // The corners are given bottom-right first; (2,1) and (0,0) still span 3 × 2 = 6
            // wells.
            var sample = AddUnknown(manager, "S1", 2, 1, 0, 0, blank: true);

            var plateId = manager.GetPlateIds()[0];
            Assert.Equal(6, manager.GetWells(plateId).Cast<Well>().Count(w => manager.GetSample(plateId, new WellCoordinate(w.WellLocationX, w.WellLocationY)) == sample));
            // Each well of the rectangle gets its own replicate object.
            Assert.NotSame(manager.GetWell(plateId, new WellCoordinate(0, 0)).Replicate, manager.GetWell(plateId, new WellCoordinate(1, 0)).Replicate);
            Assert.Same(sample.SpecificBlank, manager.GetSample(plateId, new WellCoordinate(11, 7)));
            Assert.True(sample.SpecificBlank.IsSpecificBlank);
            // The specific blank takes the sample's name with " Blank" appended.
            Assert.Equal(new[] { "S1", "S1 Blank" }, manager.SampleNames);
            Assert.Same(manager.GetWell(plateId, new WellCoordinate(0, 0)), manager.GetSampleTopLeft(sample));

            var other = AddUnknown(manager, "S2", 5, 5, 5, 5);
            // S2 cannot be given a specific blank here: the call returns null and no new name
            // appears.
            Assert.Null(manager.AddSpecificBlank(other.Id, plateId, new WellCoordinate(10, 7), sample.Id));
            Assert.Equal(new[] { "S1", "S1 Blank", "S2" }, manager.SampleNames);
        }

        [Fact]
        public void AssayBlanksWithTheSameGroupsAreOneSample()
        {
            var manager = Manager(NewSession());
            var plateId = manager.GetPlateIds()[0];
            var groups = manager.SampleGroups.ToList();

            // Both assay blanks use the same groups, so the second call returns the existing
            // sample instead of creating one.
            var first = manager.AddSample(plateId, new WellCoordinate(0, 0), groups, SampleType.AssayBlank, "Blank", 0, 1, null);
            var second = manager.AddSample(plateId, new WellCoordinate(0, 1), groups, SampleType.AssayBlank, "Other", 0, 1, null);

            Assert.Same(first, second);
            Assert.Same(first, Assert.Single(manager.AssayBlanks));
        }

        [Fact]
        public void InvalidSamplesAreRefused()
        {
            var manager = Manager(NewSession());
            AddUnknown(manager, "S1", 0, 0, 0, 0);

            Assert.Null(AddUnknown(manager, "S1", 1, 1, 1, 1));
            // Square brackets, asterisks and @ are the characters used in variable syntax (see
            // ToVariableName and ExtractSampleName below), so names containing them are refused.
            foreach (var reserved in new[] { "[S", "S]", "S*", "S@A1" })
            {
                Assert.Null(AddUnknown(manager, reserved, 1, 1, 1, 1));
            }

            // Column 12 lies outside columns 0 to 11 of the 96-well plate.
            Assert.Null(AddUnknown(manager, "S2", 10, 6, 12, 7));
            // The rectangle overlaps S1 at (0,0).
            Assert.Null(AddUnknown(manager, "S3", 0, 0, 1, 1));
            Assert.Single(manager.Samples);
        }

        [Fact]
        public void UpdateSamplesRenamesChangesTypeAndReplacesWithAssayBlank()
        {
            var manager = Manager(NewSession());
            var sample = AddUnknown(manager, "S1", 0, 0, 1, 0, blank: true);
            AddUnknown(manager, "S2", 0, 1, 0, 1);

            // Updates are matched by Id. Renaming the sample also renames its specific blank.
            manager.UpdateSamples(new[] { new Sample { Id = sample.Id, Name = "Std", SampleType = SampleType.Standard, Concentration = 5, Groups = sample.Groups.ToList() } });
            Assert.Equal(("Std", SampleType.Standard, 5m, "Std Blank"), (sample.Name, sample.SampleType, sample.Concentration, sample.SpecificBlank.Name));
            // Renaming to a name that another sample uses throws instead of returning a result.
            Assert.Throws<LayoutManagerException>(() => manager.UpdateSamples(new[] { new Sample { Id = sample.Id, Name = "S2", Groups = sample.Groups } }));

            // Turning the sample into an assay blank replaces it with a separate sample object.
            // That new object takes over the old sample's wells and its specific blank's well
            // (11,7); the old sample and its blank leave the list.
            manager.UpdateSamples(new[] { new Sample { Id = sample.Id, Name = "Blank", SampleType = SampleType.AssayBlank, Groups = sample.Groups.ToList() } });
            var plateId = manager.GetPlateIds()[0];
            var blank = manager.GetSample(plateId, new WellCoordinate(1, 0));
            Assert.Equal(SampleType.AssayBlank, blank.SampleType);
            Assert.DoesNotContain(sample, manager.Samples);
            Assert.DoesNotContain(sample.SpecificBlank, manager.Samples);
            Assert.Same(blank, manager.GetSample(plateId, new WellCoordinate(11, 7)));
        }

        [Fact]
        public void ReplicatesAreAddedMovedAndDeletedWithTheirCascades()
        {
            var manager = Manager(NewSession());
            var plateId = manager.GetPlateIds()[0];
            var sample = AddUnknown(manager, "S1", 0, 0, 0, 0, blank: true);

            Assert.True(manager.AddReplicate(sample.Id, plateId, new WellCoordinate(1, 0)));
            // A second replicate in the same well is refused.
            Assert.False(manager.AddReplicate(sample.Id, plateId, new WellCoordinate(1, 0)));
            // A specific blank cannot be given replicates of its own.
            Assert.Throws<LayoutManagerException>(() => manager.AddReplicate(sample.SpecificBlank.Id, plateId, new WellCoordinate(2, 0)));
            Assert.True(manager.MoveReplicate(plateId, new WellCoordinate(1, 0), plateId, new WellCoordinate(5, 5)));
            // Moving a replicate leaves its source well empty.
            Assert.Null(manager.GetSample(plateId, new WellCoordinate(1, 0)));

            var deleted = manager.DeleteReplicates(plateId, new WellCoordinate(0, 0), new WellCoordinate(0, 0));
            Assert.Single(deleted);
            // Deleting one of two replicates keeps the sample.
            Assert.Contains(sample, manager.Samples);

            deleted = manager.DeleteReplicate(new WellCoordinateEx { PlateId = plateId, X = 5, Y = 5 });
            // Deleting the last replicate also removes the sample and its specific blank, so two
            // items come back.
            Assert.Equal(2, deleted.Count());
            Assert.Empty(manager.Samples);
        }

        [Fact]
        public void TemplateChangesClearSamplesOnlyForAnotherSize()
        {
            var manager = Manager(NewSession());
            AddUnknown(manager, "S1", 0, 0, 0, 0);
            var sameSize = Template96();

            // The same 12 × 8 size keeps the samples.
            Assert.False(manager.SetTemplateRequiresClearingSamples(sameSize));
            Assert.True(manager.SetTemplate(sameSize));
            Assert.Single(manager.Samples);

            // 24 × 16 = 384 wells is a different size, so samples must be cleared.
            var big = new PlateTemplate { WellCountX = 24, WellCountY = 16 };
            Assert.True(manager.SetTemplateRequiresClearingSamples(big));
            Assert.True(manager.SetTemplate(big));
            Assert.Empty(manager.Samples);
            Assert.Equal(384, Assert.Single(manager.Plates).Wells.Count);
        }

        [Fact]
        public void ExecutedModeRefusesPlateAndTemplateChanges()
        {
            var session = NewSession();
            // Once the session is executed, plate and template changes are refused: the add call
            // throws, while delete and template calls return false.
            session.State = SessionState.Executed;
            var manager = Manager(session);

            Assert.False(manager.CanAddPlate());
            Assert.Throws<LayoutManagerException>(() => manager.AddPlate());
            Assert.False(manager.DeletePlate(manager.GetPlateIds()[0]));
            Assert.False(manager.SetTemplate(Template96()));
        }

        [Fact]
        public void SelectableTemplatesFollowTheInstrument()
        {
            var session = NewSession();
            var manager = Manager(session);
            var cuvette = new PlateTemplate { Type = PlateTemplateType.Cuvette, WellCountX = 1, WellCountY = 1 };
            cuvette.InstrumentTypes.Add(new InstrumentType { ProductId = 1510 });
            var templates = new[] { Template96(), Template96(357), cuvette };

            // Only the template whose product id matches the instrument is selectable; the cuvette
            // template also needs the Cuvette option installed.
            Assert.Equal(new[] { templates[0] }, manager.GetSelectablePlateTemplates(templates));
            session.Instrument.InstalledOptions.Add(InstrumentOption.Cuvette);
            Assert.Equal(new[] { templates[0], cuvette }, manager.GetSelectablePlateTemplates(templates));
            Assert.Same(templates[0], manager.GetSelectableCurrentTemplate(templates[0], templates));
        }

        [Fact]
        public void StateIsRestoredKeepingSharedSamples()
        {
            var session = NewSession();
            var manager = Manager(session);
            AddUnknown(manager, "S1", 0, 0, 1, 0);
            // The snapshot holds one plate and S1 in two wells.
            var state = manager.GetState();

            manager.DeleteAllSamples();
            manager.AddPlate();
            Assert.True(manager.SetState(state));

            Assert.Single(session.PlateLayout.Plates);
            var sample = Assert.Single(manager.Samples);
            var plateId = manager.GetPlateIds()[0];
            // After restoring, both wells point to the same sample object rather than to separate
            // copies.
            Assert.Same(sample, manager.GetSample(plateId, new WellCoordinate(1, 0)));
            // A state carrying another session's id is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => manager.SetState(new LayoutManagerState { SessionId = Guid.NewGuid(), PlateLayout = state.PlateLayout }));
        }

        [Fact]
        public void PlateLayoutDataSelectsEveryWellOfAnEmptyPlateElseTheWellsWithContent()
        {
            var session = NewSession();
            var manager = Manager(session);
            var second = manager.AddPlate();
            AddUnknown(manager, "S1", 1, 0, 2, 0);
            var data = new PlateLayoutData();

            // A plate with samples selects only its filled wells; an empty plate selects all of
            // its wells.
            Assert.True(data.InitializeLayoutData(session.PlateLayout));

            Assert.Equal(new[] { new Point2D(1, 0), new Point2D(2, 0) }, data.CurrentArea.OrderBy(p => p.X));
            Assert.Equal(96, data.GetSelectedWells(second).Count());
            var dimensions = data.GetCurrentPlateDimensions();
            // The template's 14.6 depth and 6.4 diameter are reported multiplied by 100, as 1460
            // and 640.
            Assert.Equal((12u, 8u, 1460u, 640u), (dimensions.Columns, dimensions.Rows, dimensions.PlateHeight, dimensions.WellBottomDiameter));
            Assert.Equal("Plate Index:0 Columns:12 Rows: 8", DebugHelper.FormatAreaToString(data).Split(Environment.NewLine)[0]);
            // Row A of the debug view marks the two selected wells at columns 1 and 2.
            Assert.Equal(".XX.........", DebugHelper.VisualizeAreaInCurrentPlate(data).Split(Environment.NewLine)[0]);
        }

        [Theory]
        [InlineData(MovementType.LeftRightTopDown, "00 10 01 11")]
        [InlineData(MovementType.RightLeftTopDown, "10 00 11 01")]
        [InlineData(MovementType.LeftRightAlternatingTopDown, "00 10 11 01")]
        [InlineData(MovementType.RightLeftAlternatingTopDown, "10 00 01 11")]
        [InlineData(MovementType.TopDownLeftRight, "00 01 10 11")]
        [InlineData(MovementType.DownTopLeftRight, "01 00 11 10")]
        [InlineData(MovementType.TopDownAlternatingLeftRight, "00 01 11 10")]
        [InlineData(MovementType.DownTopAlternatingLeftRight, "01 00 10 11")]
        public void SnakeOrdersTheSelectionForEachMovement(MovementType movement, string expected)
        {
            // The points are given out of order, so each expected order comes from the movement
            // alone; each point prints as its X then its Y.
            var square = new[] { new Point2D(1, 1), new Point2D(0, 0), new Point2D(1, 0), new Point2D(0, 1) };

            var ordered = ReaderSnake.OrderByMovement(movement, square);

            Assert.Equal(expected, string.Join(" ", ordered.Select(p => $"{p.X}{p.Y}")));
            // NotSupported throws instead of returning some order.
            Assert.Throws<ArgumentOutOfRangeException>(() => ReaderSnake.OrderByMovement(MovementType.NotSupported, square));
        }

        [Fact]
        public void ReaderCommonHelpersNameWellsAndVariables()
        {
            // Column numbers start at 1 and rows are letters, so (11,7) is H12.
            Assert.Equal("A1", ReaderCommonHelpers.GetWellIdentifier(0, 0));
            Assert.Equal("H12", ReaderCommonHelpers.GetWellIdentifier(11, 7));
            // Row index 31 runs past Z and becomes AF.
            Assert.Equal("AF48", ReaderCommonHelpers.GetWellIdentifier(47, 31, 48));
            Assert.Equal("[S1]", ReaderCommonHelpers.ToVariableName("S1"));
            Assert.Equal("[S1 A1]", ReaderCommonHelpers.ToVariableName("S1", 0, 0));
            // Both the brackets and the @well suffix are stripped.
            Assert.Equal("S1", ReaderCommonHelpers.ExtractSampleName("[S1@A1]"));
            Assert.Throws<Exception>(() => ReaderCommonHelpers.ExtractSymbol("S1"));
            Assert.False(ReaderCommonHelpers.IsSampleNameValid(" "));
            // The [*] placeholder is replaced by the given variable.
            Assert.Equal("[S1 A1] / 2", ReaderCommonHelpers.InsertActualVariable("[*] / 2", "[S1 A1]"));
            // AssayBlank is shown as "Blank".
            Assert.Equal("Blank", ReaderCommonHelpers.GetLocalizedSampleType(SampleType.AssayBlank));
            Assert.Equal("Standard", ReaderCommonHelpers.GetLocalizedSampleType(SampleType.Standard));
        }
    }
}
