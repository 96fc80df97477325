/*
 * Tests for ReaderPreExecutionChecker run against a SimulatedReader. Ready builds a baseline that
 * passes: a protocol with a step, a 37.0 °C target, and a gas atmosphere check on an instrument
 * with an incubator and gas control. Each test changes one or two settings, and Run collects the
 * messages the checker reports. Protocol and set-point temperatures are integers in tenths of a
 * degree, so 370 matches the 37.0 actual reading. An instrument refusal is reported as an error,
 * and state problems are reported as warnings, with both checked within 1.0 degree.
 */
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain;
using Brimerel.MIP.Reader.Domain.Resources;
using Brimerel.MIP.Simulation;
using Xunit;

namespace Brimerel.MIP.Reader.Domain.Tests
{
    public class PreExecutionCheckTests
    {
        /// <summary>
        /// A protocol with a step, kept at 37.0 °C under gas, on a reader that fits it.
        /// </summary>
        private static (Session Session, SimulatedReader Reader) Ready()
        {
            var session = ProtocolTests.NewSession();
            // The checker asks the instrument nothing when a protocol has no steps, so the
            // baseline needs this step.
            ProtocolTests.Add(session.Protocol, new PlateInStep());
            session.Protocol.MonitoringTemperature = 370;
            session.Protocol.CheckGasAtmosphere = true;
            var instrument = session.Instrument;
            instrument.InstalledOptions.AddRange(new[] { InstrumentOption.Incubator, InstrumentOption.GasControl });
            instrument.IncubatorSetTemperature = 370;
            // A nonzero CO2 level counts as gas control being set; 0 produces the not-enabled
            // warning.
            instrument.GetExtraSettings().GasControlCarbonDioxideLevel = 5m;
            return (session, new SimulatedReader(instrument) { ActualTemperature = 37.0m });
        }

        private static (bool Ok, List<PreExecutionInformation> Found) Run(Session session, SimulatedReader reader)
        {
            // Messages are appended to this list; the return value gives the overall pass or fail.
            var found = new List<PreExecutionInformation>();
            var ok = new ReaderPreExecutionChecker<ReaderProtocolRules>().Run(reader, session, new ReaderProtocolRules(session), true, found);
            return (ok, found);
        }

        private static string Warning(Session session, SimulatedReader reader)
        {
            // Expects a failed check with exactly one warning among the messages, and returns that
            // warning's text.
            var (ok, found) = Run(session, reader);
            Assert.False(ok);
            return Assert.Single(found, i => i.Type == PreExecutionInformationType.Warning).Message;
        }

        [Fact]
        public void CheckPassesWhenTheInstrumentSucceedsAndSetPointActualTemperatureAndGasAreWithinOneDegree()
        {
            var (session, reader) = Ready();
            // A set point of 38.0 and an actual 36.0 are each exactly 1.0 degree from 37.0, so the
            // limit is inclusive.
            reader.Instrument.IncubatorSetTemperature = 380;
            reader.ActualTemperature = 36.0m;

            var (ok, found) = Run(session, reader);

            Assert.True(ok);
            Assert.Empty(found);
        }

        [Fact]
        public void CheckFailsWithTheInstrumentsMessagesAfterItsOwnTextWhenTheInstrumentRefuses()
        {
            var (session, reader) = Ready();
            reader.PreExecutionCheckSucceeds = false;
            reader.PreExecutionCheckMessages.AddRange(new[] { "Lid open", "No plate" });

            var (ok, found) = Run(session, reader);

            Assert.False(ok);
            var error = Assert.Single(found);
            Assert.Equal(PreExecutionInformationType.Error, error.Type);
            // The instrument's messages follow the checker's own text, each on a new
            // CRLF-separated line.
            Assert.Equal(Reader_Domain.PreExecutionInstrumentError + "\r\nLid open\r\nNo plate", error.Message);
        }

        [Fact]
        public void CheckWarnsOfMissingIncubatorSetPointOrActualTemperatureOffMissingGasControlAndGasNotSet()
        {
            var (session, reader) = Ready();
            reader.Instrument.InstalledOptions.Remove(InstrumentOption.Incubator);
            Assert.Equal(Reader_Domain.PreExecutionTemperatureControlNotSupported, Warning(session, reader));

            (session, reader) = Ready();
            // 38.1 °C is 1.1 degrees off, just past the limit.
            reader.Instrument.IncubatorSetTemperature = 381;
            Assert.Equal(Reader_Domain.PreExecutionInvalidTemperatureControlParameters, Warning(session, reader));

            (session, reader) = Ready();
            // The same 1.1-degree excess in the actual reading gives a separate warning.
            reader.ActualTemperature = 38.1m;
            Assert.Equal(Reader_Domain.PreExecutionInvalidActualTemperature, Warning(session, reader));

            (session, reader) = Ready();
            reader.Instrument.InstalledOptions.Remove(InstrumentOption.GasControl);
            Assert.Equal(Reader_Domain.PreExecutionGasControlNotSupported, Warning(session, reader));

            (session, reader) = Ready();
            reader.Instrument.GetExtraSettings().GasControlCarbonDioxideLevel = 0m;
            Assert.Equal(Reader_Domain.PreExecutionGasControlNotEnabled, Warning(session, reader));
        }

        [Fact]
        public void IncubatorWithoutSetPointIsWarnedOfAndTheActualTemperatureIsStillRead()
        {
            var (session, reader) = Ready();
            // A set point of 0 means no temperature control, yet the actual temperature is still
            // read; a null reading adds its own warning after the first.
            reader.Instrument.IncubatorSetTemperature = 0;
            reader.ActualTemperature = null;

            var (ok, found) = Run(session, reader);

            Assert.False(ok);
            Assert.Equal(new[] { Reader_Domain.PreExecutionTemperatureControlNotEnabled, Reader_Domain.PreExecutionGettingTemperatureFailed },
                found.Select(i => i.Message));
        }

        [Fact]
        public void RefusalAndStateWarningsAreReportedTogether()
        {
            var (session, reader) = Ready();
            reader.PreExecutionCheckSucceeds = false;
            reader.Instrument.InstalledOptions.Clear();

            var (ok, found) = Run(session, reader);

            Assert.False(ok);
            // A refusal does not stop the state checks, so one error comes first, followed by two
            // warnings.
            Assert.Equal(new[] { PreExecutionInformationType.Error, PreExecutionInformationType.Warning, PreExecutionInformationType.Warning },
                found.Select(i => i.Type));
        }

        [Fact]
        public void NothingIsAskedOfTheInstrumentWithoutStepsTemperatureOrGasAtmosphere()
        {
            var (session, reader) = Ready();
            // With no steps, no target temperature and no gas check, the check passes, even though
            // the reader would refuse and has no options.
            session.Protocol.ProtocolSteps.Clear();
            session.Protocol.MonitoringTemperature = null;
            session.Protocol.CheckGasAtmosphere = false;
            reader.PreExecutionCheckSucceeds = false;
            reader.Instrument.InstalledOptions.Clear();

            var (ok, found) = Run(session, reader);

            Assert.True(ok);
            Assert.Empty(found);
        }
    }
}
