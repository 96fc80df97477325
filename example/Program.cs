/*
 * Runs a console walk-through of the reader module. It builds a session with a 96-well plate
 * holding a standard and an unknown, and a protocol with plate-in, dispense, absorbance and
 * standard curve steps. It then prints protocol and result rules, dispense volume checks, a QC
 * rule and the outcome of two pre-execution checks against a simulated reader. Finally it adds
 * results and a log entry, marks the session executed, saves it to a temporary file and prints
 * what loads back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Instrument;
using Brimerel.MIP.Reader.Domain;
using Brimerel.MIP.Simulation;

namespace Brimerel.MIP.Reader.Example
{
    /// <summary>
    /// The instrument module's step creator: it adds no steps of its own.
    /// </summary>
    internal class ModuleStepCreator : DomainStepCreator
    {
    }

    internal static class Program
    {
        private static void Main()
        {
            // A session with a 96-well plate, standards and unknowns
            var template = new PlateTemplate
            {
                Id = Guid.NewGuid(), Name = "96 well flat", WellCountX = 12, WellCountY = 8, WellVolume = 300, PhysicalSizeZ = 14.6m, WellTopDiameter = 6.9m,
            };
            // The session's layout, protocol and instrument start empty and are filled by the
            // steps below.
            var session = new Session { Id = Guid.NewGuid(), PlateLayout = new PlateLayout(), Protocol = new Protocol(), Instrument = new Instrument() };
            // Plates are created from the template before the layout manager is given the session,
            // and the first plate id below is read from those plates.
            session.PlateLayout.CreatePlateLayoutForTemplate(template);
            var layout = new LayoutManager();
            layout.SetSession(session);
            var plateId = layout.GetPlateIds()[0];
            var groups = layout.SampleGroups.ToList();
            // Both samples get every sample group of the layout. Corners are given as X column and
            // Y row, so the standard spans column 0, rows 0 to 2 (A1 to C1), and the unknown spans
            // column 1 (A2 to C2).
            layout.AddSample(plateId, new WellCoordinate(0, 0), new WellCoordinate(0, 2), groups, SampleType.Standard, "Std1", 0.5m, 1, "ug/ml");
            layout.AddSample(plateId, new WellCoordinate(1, 0), new WellCoordinate(1, 2), groups, SampleType.Unknown, "U1", 0, 1, "ug/ml");
            Console.WriteLine($"Plate '{layout.Plates.First().Name}': samples {string.Join(", ", layout.SampleNames)}");

            // A protocol: a dispense, an absorbance measurement and a standard curve on its data
            var protocolManager = new ReaderProtocolManager(new ModuleStepCreator());
            protocolManager.SetSession(session);
            protocolManager.AddStep(StepType.PlateIn, "Plate in");
            // The dispense and measurement steps go straight into the protocol, not through the
            // protocol manager used for the plate-in and curve steps.
            session.Protocol.AddStep(new DispenseStep { Id = Guid.NewGuid(), Name = "Dispense", Volume = 100 }, null, null);
            var measurement = new PhotometricFilterMeasurementStep { Id = Guid.NewGuid(), Name = "Absorbance 1" };
            measurement.Filters.Add(new PhotometricFilter { Id = Guid.NewGuid(), FilterPosition = 1, Wavelength = 450 });
            measurement.SetSinglePointMeasurement();
            session.Protocol.AddStep(measurement, null, null);
            // The curve step is added after the measurement it is given the id of; its own
            // returned id is used to fetch the step back.
            var curveId = protocolManager.AddStep(StepType.StandardCurve, "Standard curve", measurement.Id);
            var curve = (StandardCurveStep)session.Protocol.GetStep(curveId);
            // Steps are printed in OrderNumber order, not in the order they were added.
            Console.WriteLine($"Steps: {string.Join(", ", session.Protocol.ProtocolSteps.OrderBy(s => s.OrderNumber).Select(s => s.Name))}; " +
                $"result step '{curve.Name}' at {curve.ExcitationWavelength} nm");

            // Protocol and result rules
            var rules = new ReaderProtocolRules(session);
            // Collects what the protocol check reports; this list is not printed.
            var errors = new List<PreExecutionInformation>();
            Console.WriteLine($"Wells in plate: {rules.GetNumberOfWellsInPlate()}, default area: {rules.GetDefaultAreaSelection().Count()} wells, " +
                $"protocol runnable: {rules.PreExecutionProtocolCheck(true, errors)}");
            var resultManager = new ReaderResultManager(new ModuleStepCreator());
            Console.WriteLine($"Result steps offered under '{measurement.Name}': {string.Join(", ", resultManager.GetAllowedResultSteps(measurement))}");
            Console.WriteLine($"Approximate result count: {session.GetApproxResultCount()}");

            // Dispense volumes
            Console.WriteLine($"Dispense overflow: {CumulativeDispenseCalculator.IsOverflow(session)}, " +
                $"free volume per well: {CumulativeDispenseCalculator.GetFreeVolume(session)}");

            // A QC rule for display
            var rule = new QCItem { QCSubject = QCSubject.Average, Comparison = QCComparison.Between, XFactor = QualityControlExtensionMethods.ParseVariable("Std1"), LowerLimit = "0.5", UpperLimit = "1.5" };
            Console.WriteLine($"QC rule: {rule.GetQCRuleString().Trim()}");

            // The pre-execution check against the (simulated) reader: 37 degrees wanted, incubator set to 37, reading 36.8
            session.Protocol.MonitoringTemperature = 370;
            // Protocol and incubator temperatures are given in tenths of a degree (370 for 37),
            // while the simulated reading is in degrees.
            var reader = new SimulatedReader(new Instrument { IncubatorSetTemperature = 370 }) { ActualTemperature = 36.8m };
            reader.Instrument.InstalledOptions.Add(InstrumentOption.Incubator);
            var information = new List<PreExecutionInformation>();
            // Both runs write into the same information list, and the printout calls Single on it,
            // which throws unless the two runs together add exactly one entry.
            var passed = new ReaderPreExecutionChecker<ReaderProtocolRules>().Run(reader, session, rules, true, information);
            // The reading drops to 30 degrees for the second run, 7 below the 37 asked for.
            reader.ActualTemperature = 30m;
            var warned = new ReaderPreExecutionChecker<ReaderProtocolRules>().Run(reader, session, rules, true, information);
            Console.WriteLine($"Pre-execution check: {passed}; at 30 degrees: {warned} ({information.Single().Message})");

            // Save the executed session with its results and load it back
            foreach (var well in session.PlateLayout.Plates[0].Wells.Where(w => !w.IsEmpty()))
            {
                // Adds one result per filled well, valued 0.1 times (row + 1). With rows 0 to 2
                // filled in two columns, the values are 0.1, 0.2 and 0.3 twice, so the mean
                // printed after loading is 0.20.
                session.AddResult(new MeasurementData
                {
                    PlateId = plateId, StepID = measurement.Id, WellX = well.WellLocationX, WellY = well.WellLocationY,
                    ExcitationWavelength = 450, MeasurementValue = 0.1 * (well.WellLocationY + 1),
                });
            }

            session.AddExecutionLogEntry(new RunLogData { Time = DateTime.Now, StepId = measurement.Id, Message = "Measurement done" });
            session.ExecutionStart = DateTime.Now;
            session.State = SessionState.Executed;
            // The file name carries the session id, so separate runs write separate files.
            var path = Path.Combine(Path.GetTempPath(), $"example-{session.Id}.skax");
            session.SaveSession(false, path);
            var loaded = SessionExtensionMethods.GetSession(path);
            // The file is deleted as soon as it is loaded; if saving or loading throws, it stays
            // in the temp folder.
            File.Delete(path);
            // Average throws if the loaded session has no results.
            Console.WriteLine($"Saved and loaded: {loaded.Results.Count} results, mean {loaded.Results.Average(r => r.MeasurementValue):0.00}, " +
                $"{loaded.ExecutionLogs.Count} log entry, step '{loaded.Protocol.GetStep(measurement.Id).Name}'");
        }
    }
}
