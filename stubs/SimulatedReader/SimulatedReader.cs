// Stand-in for the reader instrument (the device) behind the platform's IExecutionEngine.
// It answers the pre-execution check and the temperature query from its own settable state.
namespace Brimerel.MIP.Simulation
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;
  using Brimerel.MIP.Platform.Domain;

  /// <summary>
  /// A simulated reader: its description, its actual temperature and the answer of its own pre-execution check.
  /// </summary>
  public class SimulatedReader : IExecutionEngine
  {
    public SimulatedReader(Instrument instrument)
    {
      Instrument = instrument;
      PreExecutionCheckSucceeds = true;
      PreExecutionCheckMessages = new List<string>();
    }

    /// <summary>
    /// Options installed, incubator set point and gas settings.
    /// </summary>
    public Instrument Instrument { get; set; }

    /// <summary>
    /// The temperature the reader measures, in degrees Celsius; null when it reads none.
    /// </summary>
    public decimal? ActualTemperature { get; set; }

    public bool PreExecutionCheckSucceeds { get; set; }

    /// <summary>
    /// What the reader's own check reports.
    /// </summary>
    public List<string> PreExecutionCheckMessages { get; set; }

    public Instrument GetInstrument()
    {
      return Instrument;
    }

    public Task<InstrumentQueryReply> Execute(IInstrumentProcedure procedure)
    {
      switch (procedure)
      {
        case PreExecutionCheckProcedure _:
          return Task.FromResult(new InstrumentQueryReply
          {
            Success = PreExecutionCheckSucceeds,
            Messages = PreExecutionCheckMessages.ToList(),
          });
        case TemperatureInstrumentQuery _:
          return Task.FromResult(new InstrumentQueryReply
          {
            Success = ActualTemperature.HasValue,
            Data = ActualTemperature,
          });
        default:
          return null;
      }
    }
  }
}
