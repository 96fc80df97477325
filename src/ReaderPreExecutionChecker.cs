/*
 * Runs the reader's checks before a protocol is executed. Fetch sends the rules' pre-execution
 * request to the instrument and records an error with the instrument's messages when the reply is
 * not a success. Check compares the protocol's temperature and gas-atmosphere settings with the
 * instrument. Every check adds its findings to the shared information list and returns false on a
 * problem. Instrument queries are run synchronously by blocking on the task's Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain.Resources;

namespace Brimerel.MIP.Reader.Domain
{
    public class ReaderPreExecutionChecker<TRules> : PreExecutionChecker<TRules>
        where TRules : IProtocolRules
    {
        /// <summary>
        /// Largest allowed gap, after the divide-by-10 scaling, between the incubator's set
        /// temperature and the protocol target. The test is strictly greater, so a gap of exactly 1
        /// still passes.
        /// </summary>
        protected const decimal MaxTargetTemperatureDifference = 1m;
        /// <summary>
        /// Largest allowed gap between the temperature the instrument reports and the protocol
        /// target, compared the same strict way.
        /// </summary>
        protected const decimal MaxActualTemperatureDifference = 1m;

        public static InstrumentQueryReply ExecuteInstrumentProcedure(IInstrumentProcedure procedure,
            IExecutionEngine engine)
        {
            // GetData may hand back no task, which is reported as a null reply like any other
            // failure.
            var task = new InstrumentProcedureExecutor(procedure).GetData(engine);
            if (task != null)
            {
                try
                {
                    // Result blocks until the procedure ends. A faulted task throws here, and the
                    // catch turns that into null, so callers only ever see a reply or null.
                    return task.Result;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            return null;
        }

        protected override bool Check(IExecutionEngine engine, Session session, TRules rules,
            bool checkPlateBeforeExecution, List<PreExecutionInformation> information)
        {
            // Both checks are called before the results are combined, so the gas check still runs
            // and adds its warnings when the temperature check fails; writing the calls inside &&
            // would skip it.
            var okTemperature = CheckTemperature(engine, session, information);
            var okGasAtmosphere = CheckGasAtmosphere(engine, session, information);

            return okTemperature && okGasAtmosphere;
        }

        protected override bool Fetch(IExecutionEngine engine, Session session, TRules rules,
            bool checkPlateBeforeExecution, List<PreExecutionInformation> information)
        {
            // A null request means the rules have nothing to ask the instrument, and the fetch
            // passes.
            var request = rules.GetPreExecutionCheckRequest(checkPlateBeforeExecution);
            if (request != null)
            {
                var reply = QueryPreExecution(request, engine);
                // A missing reply, or a Success that is unset or false, all count as failure.
                if (reply == null || reply.Success == null || !reply.Success.Value)
                {
                    var messages = string.Empty;
                    if (reply != null && reply.Messages != null)
                    {
                        foreach (var message in reply.Messages)
                        {
                            // Each instrument message gets a line break in front, so the messages
                            // start on a new line after the resource text.
                            messages = messages + "\r\n" + message;
                        }
                    }

                    information.Add(new PreExecutionInformation(PreExecutionInformationType.Error)
                    {
                        Message = Reader_Domain.PreExecutionInstrumentError + messages
                    });
                    return false;
                }
            }

            return true;
        }

        private static bool CheckTemperature(IExecutionEngine engine, Session session,
            List<PreExecutionInformation> information)
        {
            var success = true;

            // With no monitoring temperature the check passes and adds nothing.
            if (!session.Protocol.MonitoringTemperature.HasValue)
            {
                return true;
            }

            var instrument = engine.GetInstrument();
            // The stored value is divided by 10, so a stored 370 becomes a target of 37.0.
            var targetTemperature = (decimal)session.Protocol.MonitoringTemperature.Value / 10;

            // Without an incubator the check stops here, and the actual temperature is never
            // queried.
            if (!instrument.IsIncubatorInstalled())
            {
                information.Add(new PreExecutionInformation(PreExecutionInformationType.Warning)
                {
                    Message = Reader_Domain.PreExecutionTemperatureControlNotSupported
                });
                return false;
            }

            if (instrument.IsIncubatorInstalled())
            {
                var incubatorTemperature = instrument.IncubatorSetTemperature;
                // A set temperature of zero or less counts as temperature control being off.
                // Example: a set value of 375 gives 37.5 against a target of 37.0, a gap of 0.5,
                // which passes; 390 gives a gap of 2.0, which fails.
                if (incubatorTemperature > 0)
                {
                    var temperature = (decimal)incubatorTemperature / 10;

                    if (Math.Abs(temperature - targetTemperature) > MaxTargetTemperatureDifference)
                    {
                        information.Add(new PreExecutionInformation(PreExecutionInformationType.Warning)
                        {
                            Message = string.Format(Reader_Domain.PreExecutionInvalidTemperatureControlParameters,
                                temperature, targetTemperature)
                        });
                        return false;
                    }
                }
                else
                {
                    information.Add(new PreExecutionInformation(PreExecutionInformationType.Warning)
                    {
                        Message = Reader_Domain.PreExecutionTemperatureControlNotEnabled
                    });
                    // Unlike the other failures, this one does not return, so the actual
                    // temperature is still queried and can add a second warning.
                    success = false;
                }
            }

            var plate = session.PlateLayout.Plates.FirstOrDefault();
            // Uses the plate type of the first plate, or the enum default when the layout has no
            // plates.
            var reply = QueryInstrumentTemperature(plate?.PlateTemplate.Type ?? default, engine);
            if (reply == null || reply.Success == null || !reply.Success.Value)
            {
                information.Add(new PreExecutionInformation(PreExecutionInformationType.Warning)
                {
                    Message = Reader_Domain.PreExecutionGettingTemperatureFailed
                });
                return false;
            }

            // The reply's Data is cast directly and is not divided by 10 before it is compared
            // with the target.
            var actualTemperature = (decimal)reply.Data;
            if (Math.Abs(actualTemperature - targetTemperature) > MaxActualTemperatureDifference)
            {
                information.Add(new PreExecutionInformation(PreExecutionInformationType.Warning)
                {
                    Message = string.Format(Reader_Domain.PreExecutionInvalidActualTemperature, actualTemperature,
                        targetTemperature)
                });
                return false;
            }

            return success;
        }

        private static InstrumentQueryReply QueryInstrumentTemperature(PlateTemplateType plateType, IExecutionEngine engine)
        {
            var task = new TemperatureInstrumentQuery(plateType).GetData(engine);
            // There is no catch here, so an exception from the task's Result reaches
            // CheckTemperature's caller.
            return task?.Result;
        }

        private static bool CheckGasAtmosphere(IExecutionEngine engine, Session session,
            List<PreExecutionInformation> information)
        {
            // Gas is checked only when the protocol asks for it; otherwise the check passes.
            if (session.Protocol.CheckGasAtmosphere)
            {
                var instrument = engine.GetInstrument();
                if (!instrument.IsGasControlInstalled())
                {
                    information.Add(new PreExecutionInformation(PreExecutionInformationType.Warning)
                    {
                        Message = Reader_Domain.PreExecutionGasControlNotSupported
                    });
                    return false;
                }

                var extraSettings = instrument.GetExtraSettings();
                // Gas control counts as enabled when either the oxygen level or the carbon-dioxide
                // level is positive.
                if (extraSettings.GasControlOxygenLevel <= 0 && extraSettings.GasControlCarbonDioxideLevel <= 0)
                {
                    information.Add(new PreExecutionInformation(PreExecutionInformationType.Warning)
                    {
                        Message = Reader_Domain.PreExecutionGasControlNotEnabled
                    });
                    return false;
                }
            }

            return true;
        }

        private static InstrumentQueryReply QueryPreExecution(PreExecutionCheckRequest request,
            IExecutionEngine engine)
        {
            return ExecuteInstrumentProcedure(new PreExecutionCheckProcedure(request), engine);
        }
    }
}
