/*
 * Tests saving a session to a single zipped file and reading it back, along with the related
 * recovery, cloning, reference-fixing and well-diameter point-count behaviour. ExecutedSession
 * builds the shared starting point: one sample, a measurement step with a blank subtraction step,
 * two results, two log entries and an audit trail. Each test instance creates its own temporary
 * folder in the constructor and deletes it in Dispose, so files from one test never collide with
 * another's.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Instrument;
using Brimerel.MIP.Reader.Domain;
using Xunit;

namespace Brimerel.MIP.Reader.Domain.Tests
{
    public class SessionFileTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder, because xUnit creates a fresh
        /// class instance for every test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public SessionFileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes recovery folders extracted under this folder.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Internal and static, so other classes in this test assembly can build the same executed
        /// session.
        /// </summary>
        internal static Session ExecutedSession()
        {
            var session = ProtocolTests.NewSession();
            var layout = LayoutTests.Manager(session);
            // After loading, the round-trip test expects wells 0 and 8 to share this replicate
            // sample.
            layout.AddSample(layout.GetPlateIds()[0], new WellCoordinate(0, 0), new WellCoordinate(1, 0), layout.SampleGroups.ToList(), SampleType.Unknown, "S1", 1, 1, null);
            var step = ProtocolTests.Add(session.Protocol, new PhotometricFilterMeasurementStep { Name = "Absorbance 1" });
            var blank = ProtocolTests.Add(session.Protocol, new BlankSubtractionStep(), step);
            blank.SampleGroups.Add(session.PlateLayout.SampleGroups[0]);
            var wells = session.PlateLayout.Plates[0].Wells;
            // Two results, 0.5 in well 0 and 1.25 in well 8; the hash test rewrites 1.25 to detect
            // tampering.
            foreach (var (well, value) in new[] { (wells[0], 0.5), (wells[8], 1.25) })
            {
                session.AddResult(new MeasurementData { PlateId = session.PlateLayout.Plates[0].Id, StepID = step.Id, WellX = well.WellLocationX, WellY = well.WellLocationY, MeasurementValue = value, ExcitationWavelength = 450 });
            }

            // The entries are added out of time order (10:00:05 before 10:00:00). The message
            // holds a comma and quotes, and the round trip expects it back unchanged.
            session.AddExecutionLogEntry(new RunLogData { Time = new DateTime(2026, 1, 1, 10, 0, 5), Message = "Done, \"ok\"", StepId = step.Id });
            // After loading, this RunStepTotalTime entry is expected first and with an empty step
            // id.
            session.AddExecutionLogEntry(new RunLogData { Time = new DateTime(2026, 1, 1, 10, 0, 0), Message = "Start", Type = MessageType.RunStepTotalTime, StepId = step.Id });
            session.ExecutionStart = new DateTime(2026, 1, 1, 10, 0, 0);
            session.State = SessionState.Executed;
            // Gives the session an audit trail, so a save with true writes AuditTrail.xml.
            session.SetAuditTrail(new PersistenceContainer<AuditTrailSession> { Items = { new AuditTrailSession { Id = Guid.NewGuid() } } });
            return session;
        }

        /// <summary>
        /// Names are sorted so assertions don't depend on the order the archive wrote its entries.
        /// </summary>
        private static string[] Entries(string path)
        {
            using (var zip = ZipFile.OpenRead(path))
            {
                return zip.Entries.Select(e => e.FullName).OrderBy(n => n).ToArray();
            }
        }

        [Fact]
        public void SaveSessionWritesOneZipAndGetSessionReadsItBack()
        {
            var session = ExecutedSession();
            // Disabling the second result is what brings a Disableds.data entry into the archive.
            session.Results[1].Disabled = true;
            var path = Path.Combine(_folder, "run.skax");

            session.SaveSession(true, path);

            Assert.Equal(new[] { "AuditTrail.xml", "Disableds.data", "Execution.log", "Header.xml", "Measurements.data", "Session.xml" }, Entries(path));
            // With getAuditTrails false the loaded session has no audit trail, while a default
            // load still reports one.
            var loaded = SessionExtensionMethods.GetSession(path, getAuditTrails: false);
            Assert.Equal(new[] { 0.5, 1.25 }, loaded.Results.Select(r => r.MeasurementValue));
            Assert.Equal(new[] { false, true }, loaded.Results.Select(r => r.Disabled));
            // Assert.Same checks reference identity: loading relinks each result to the loaded
            // layout's own well and protocol step objects.
            Assert.Same(loaded.PlateLayout.Plates[0].Wells[8], loaded.Results[1].Well);
            Assert.Same(loaded.Protocol.ProtocolSteps[0], loaded.Results[0].ProtocolStep);
            Assert.Equal(new[] { "Start", "Done, \"ok\"" }, loaded.ExecutionLogs.Select(l => l.Message));
            Assert.Equal(Guid.Empty, loaded.ExecutionLogs[0].StepId);
            Assert.Equal(loaded.Protocol.ProtocolSteps[0].Id, loaded.ExecutionLogs[1].StepId);
            Assert.Null(loaded.GetAuditTrail());
            Assert.True(SessionExtensionMethods.GetSession(path).HasAuditTrails());
            Assert.Same(loaded.PlateLayout.Plates[0].Wells[0].Replicate.Sample, loaded.PlateLayout.Plates[0].Wells[8].Replicate.Sample);
            Assert.Equal(path, loaded.GetLoadedPath());
            // A normal load gives the session a new Id, whereas RecoverSession keeps the original
            // one.
            Assert.NotEqual(session.Id, loaded.Id);
            Assert.False(loaded.State.HasFlag(SessionState.ReadOnly));
            Assert.False(new MeasurementData().FromCsv("0,0,0,0,0,0,0,False,,0,450,0,False,,,"));

            // The read-only attribute is restored straight after loading so the recursive delete
            // in Dispose can remove the file.
            File.SetAttributes(path, FileAttributes.ReadOnly);
            var readOnly = SessionExtensionMethods.GetSession(path);
            File.SetAttributes(path, FileAttributes.Normal);
            Assert.True(readOnly.State.HasFlag(SessionState.ReadOnly));
            // A session loaded from a read-only file refuses to change disabled flags and returns
            // false.
            Assert.False(readOnly.SetResultDisable(new[] { readOnly.Results[0].Id }, true));
        }

        [Fact]
        public void ANonExecutedSessionHasNoDataFilesAndAuditTrailsOnlyWhenDde()
        {
            var session = ExecutedSession();
            // Without ExecutionStart the save writes only Header.xml and Session.xml, even though
            // results and logs exist.
            session.ExecutionStart = null;
            var path = Path.Combine(_folder, "plan.skax");

            session.SaveSession(false, path);

            Assert.Equal(new[] { "Header.xml", "Session.xml" }, Entries(path));
            // A path that doesn't exist yields null instead of an exception.
            Assert.Null(SessionExtensionMethods.GetSession(Path.Combine(_folder, "missing.skax")));
        }

        [Theory]
        [InlineData("Measurements.data", "Session results hash not Ok.")]
        [InlineData("Execution.log", "Session logs hash not Ok.")]
        public void AFileWhoseDataNoLongerMatchItsHashIsRefused(string entryName, string message)
        {
            var path = Path.Combine(_folder, "run.skax");
            // Saved with false, the archive still holds Measurements.data and Execution.log
            // because the session was executed.
            ExecutedSession().SaveSession(false, path);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Update))
            {
                var entry = zip.GetEntry(entryName);
                string text;
                using (var reader = new StreamReader(entry.Open()))
                {
                    text = reader.ReadToEnd();
                }

                // The entry is deleted and recreated under the same name, so its content becomes
                // exactly the altered text.
                entry.Delete();
                using (var writer = new StreamWriter(zip.CreateEntry(entryName).Open()))
                {
                    // Both replacements run on either entry: 1.25 becomes 9.25 in the
                    // measurements, Start becomes Stop in the log, and the stored hashes still
                    // describe the old data.
                    writer.Write(text.Replace("1.25", "9.25").Replace("Start", "Stop"));
                }
            }

            // Assert.Throws requires the exact type Exception, not a subclass, and the message
            // names which hash failed.
            Assert.Equal(message, Assert.Throws<Exception>(() => SessionExtensionMethods.GetSession(path)).Message);
        }

        [Fact]
        public void SavingALoadedSessionAgainKeepsItsResultsAndDisabledFlags()
        {
            var path = Path.Combine(_folder, "run.skax");
            ExecutedSession().SaveSession(false, path);
            var loaded = SessionExtensionMethods.GetSession(path);

            // This returns true here because the file is writable, so the session is not
            // read-only.
            Assert.True(loaded.SetResultDisable(new[] { loaded.Results[0].Id }, true));
            // With no path given, the save goes back to the file the session was loaded from.
            loaded.SaveSession(false);
            var again = SessionExtensionMethods.GetSession(path);

            Assert.Equal(new[] { 0.5, 1.25 }, again.Results.Select(r => r.MeasurementValue));
            // The flags are the reverse of the first test's: only result 0 is disabled now.
            Assert.Equal(new[] { true, false }, again.Results.Select(r => r.Disabled));
            // Both checks open the re-saved file through C1ZipFile and must succeed on it.
            Assert.True(again.CheckCrc(new C1.C1Zip.C1ZipFile(path)));
            Assert.True(again.SetCrc(new C1.C1Zip.C1ZipFile(path)));
        }

        [Fact]
        public void RecoverSessionReadsARecoveryFolder()
        {
            var session = ExecutedSession();
            var path = Path.Combine(_folder, "run.skax");
            session.SaveSession(true, path);
            // The recovery folder is named after the session Id and holds the archive's entries as
            // loose files.
            var recovery = Path.Combine(_folder, session.Id.ToString());
            ZipFile.ExtractToDirectory(path, recovery);

            var recovered = SessionExtensionMethods.RecoverSession(recovery, true);

            // Unlike GetSession, recovery keeps the original session Id.
            Assert.Equal(session.Id, recovered.Id);
            Assert.Equal(2, recovered.Results.Count);
            Assert.Equal(2, recovered.ExecutionLogs.Count);
            Assert.True(recovered.HasAuditTrails());
            // The test root folder is not a recovery folder, so the result is null.
            Assert.Null(SessionExtensionMethods.RecoverSession(_folder));
        }

        [Fact]
        public void ClonesCopyTheSessionWithOrWithoutResultsAndNewIds()
        {
            var session = ExecutedSession();
            var xml = session.GetXmlData();
            var stepId = session.Protocol.ProtocolSteps[0].Id;
            // Step grid settings are keyed by step id at both dictionary levels, so a clone with
            // new ids must remap both keys.
            xml.StepGridSettings[stepId] = new Dictionary<Guid, SessionXmlModel> { [stepId] = new SessionXmlModel { ExportFile = "a.xlsx" } };
            session.SetXmlData(xml);
            session.Instrument.GetExtraSettings().GasControlCarbonDioxideLevel = 5m;

            var clone = session.CloneSession();
            var withResults = session.CloneWithResults();
            var renewed = session.CloneWithNewGuids();

            Assert.Equal(session.Protocol.ProtocolSteps[0].Id, clone.Protocol.ProtocolSteps[0].Id);
            // CloneSession leaves Results null, not empty.
            Assert.Null(clone.Results);
            Assert.Equal(5m, clone.Instrument.GetExtraSettings().GasControlCarbonDioxideLevel);
            Assert.Same(withResults.Protocol.ProtocolSteps[0], withResults.Results[0].ProtocolStep);
            Assert.True(withResults.HasAuditTrails());
            var newStepId = renewed.Protocol.ProtocolSteps[0].Id;
            Assert.NotEqual(stepId, newStepId);
            Assert.NotEqual(session.PlateLayout.Plates[0].Wells[0].Id, renewed.PlateLayout.Plates[0].Wells[0].Id);
            // The renewed clone gives wells new ids but keeps the same DefaultPlateTemplate
            // object.
            Assert.Same(session.PlateLayout.DefaultPlateTemplate, renewed.PlateLayout.DefaultPlateTemplate);
            // Both dictionary keys were remapped to the new step id, and the ExportFile value
            // carried over.
            Assert.Equal("a.xlsx", renewed.GetXmlData().StepGridSettings[newStepId][newStepId].ExportFile);
            // The result step's sample group points at the clone's own layout group, not at the
            // source session's.
            Assert.Same(renewed.PlateLayout.SampleGroups[0], renewed.Protocol.ResultSteps[0].SampleGroups[0]);
        }

        [Fact]
        public void FixReferencesPointsStepsAtTheLayoutsOwnEntities()
        {
            var session = ExecutedSession();
            var area = ProtocolTests.Add(session.Protocol, new AreaDefinitionStep());
            // A new Plate carrying only the layout plate's Id; FixReferences replaces it by id
            // with the layout's own Plate.
            area.WellLocations.Add(new WellLocation { Plate = new Plate { Id = session.PlateLayout.Plates[0].Id } });
            var blank = session.Protocol.ResultSteps[0];
            // The same applies to sample groups: a new object with a matching Id is swapped for
            // the layout's instance.
            blank.SampleGroups[0] = new SampleGroup { Id = session.PlateLayout.SampleGroups[0].Id };

            session.FixReferences();

            Assert.Same(session.PlateLayout.Plates[0], area.WellLocations[0].Plate);
            Assert.Same(session.PlateLayout.SampleGroups[0], blank.SampleGroups[0]);
        }

        [Fact]
        public void WellDiameterPointCountFollowsMultipointAndFluoroSpotSettings()
        {
            var session = ExecutedSession();
            var template = session.PlateLayout.DefaultPlateTemplate;
            // Three different counts (7, 9, 11) make it clear which template setting each step
            // resolves to.
            template.WellDiameterPointCount = 7;
            template.WellDiameterSmallBeamPointCount = 9;
            template.IsFluoroSpotEquivalentMeasurementEnabled = true;
            template.WellDiameterFluoroSpotFluoroskanNormalBeamPointCount = 11;
            var photometric = ProtocolTests.Add(session.Protocol, new PhotometricFilterMeasurementStep { IsMultipoint = true });
            var fluoro = ProtocolTests.Add(session.Protocol, new FluorometricFilterMeasurementStep { IsMultipoint = true, Beam = BeamType.Small });
            var spot = ProtocolTests.Add(session.Protocol, new FluorometricFilterMeasurementStep { IsMultipoint = false, IsFluoroSpotEquivalentMeasurement = true, Beam = BeamType.Normal });
            var blank = ProtocolTests.Add(session.Protocol, new BlankSubtractionStep(), photometric);

            // The blank step takes its count from its multipoint photometric source, giving the
            // normal count 7.
            Assert.Equal(7, session.GetWellDiameterPointCount(blank.Id));
            Assert.Equal(9, session.GetWellDiameterPointCount(fluoro.Id));
            // A non-multipoint FluoroSpot-equivalent step with a normal beam uses 11, since the
            // template enables FluoroSpot-equivalent measurement.
            Assert.Equal(11, session.GetWellDiameterPointCount(spot.Id));
            // The first step, "Absorbance 1", is not multipoint, so its count is 1.
            Assert.Equal(1, session.GetWellDiameterPointCount(session.Protocol.ProtocolSteps[0].Id));
            spot.Beam = BeamType.Bar;
            // With a Bar beam, the overload that takes the step object throws Exception.
            Assert.Throws<Exception>(() => session.GetWellDiameterPointCount(spot));
        }
    }
}
