namespace Brimerel.MIP.Platform.Domain
{
  using System.Collections.Generic;
  using System.Threading.Tasks;

  /// <summary>
  /// What a module's protocol rules ask the instrument before a run.
  /// </summary>
  public interface IProtocolRules
  {
    /// <summary>
    /// The request for the instrument's own check before a run; null when there is nothing to ask.
    /// </summary>
    PreExecutionCheckRequest GetPreExecutionCheckRequest(bool checkPlateBeforeExecution);
  }

  /// <summary>
  /// The instrument a session runs on.
  /// </summary>
  public interface IExecutionEngine
  {
    /// <summary>
    /// The description of the instrument: options installed and their settings.
    /// </summary>
    Instrument GetInstrument();

    /// <summary>
    /// Runs a procedure on the instrument; null when the instrument can't run it.
    /// </summary>
    Task<InstrumentQueryReply> Execute(IInstrumentProcedure procedure);
  }

  /// <summary>
  /// A procedure the instrument runs; the kind of procedure says what it is asked.
  /// </summary>
  public interface IInstrumentProcedure
  {
  }

  /// <summary>
  /// The instrument's answer to a procedure.
  /// </summary>
  public class InstrumentQueryReply
  {
    /// <summary>
    /// Whether the procedure succeeded; null when the instrument did not say.
    /// </summary>
    public bool? Success { get; set; }

    public List<string> Messages { get; set; }

    /// <summary>
    /// What the procedure read, when it reads something.
    /// </summary>
    public object Data { get; set; }
  }

  /// <summary>
  /// Runs one procedure on an instrument.
  /// </summary>
  public class InstrumentProcedureExecutor
  {
    private readonly IInstrumentProcedure _procedure;

    public InstrumentProcedureExecutor(IInstrumentProcedure procedure)
    {
      _procedure = procedure;
    }

    /// <summary>
    /// The instrument's answer; null when it can't run the procedure.
    /// </summary>
    public Task<InstrumentQueryReply> GetData(IExecutionEngine engine)
    {
      return engine.Execute(_procedure);
    }
  }

  /// <summary>
  /// What the instrument is to check before a run.
  /// </summary>
  public class PreExecutionCheckRequest
  {
    public PreExecutionCheckRequest(PlateTemplateType plateType, bool checkPlate)
    {
      PlateType = plateType;
      CheckPlate = checkPlate;
    }

    /// <summary>
    /// The type of the plate the run starts with.
    /// </summary>
    public PlateTemplateType PlateType { get; }

    /// <summary>
    /// Whether the instrument is also to check the plate it holds.
    /// </summary>
    public bool CheckPlate { get; }
  }

  /// <summary>
  /// The instrument's own check that it can run a session; it succeeds or fails with its messages.
  /// </summary>
  public class PreExecutionCheckProcedure : IInstrumentProcedure
  {
    public PreExecutionCheckProcedure(PreExecutionCheckRequest request)
    {
      Request = request;
    }

    public PreExecutionCheckRequest Request { get; }
  }

  /// <summary>
  /// Reads the instrument's actual temperature, in degrees Celsius, as the reply's data.
  /// </summary>
  public class TemperatureInstrumentQuery : IInstrumentProcedure
  {
    public TemperatureInstrumentQuery(PlateTemplateType plateType)
    {
      PlateType = plateType;
    }

    /// <summary>
    /// The type of the plate whose temperature is read.
    /// </summary>
    public PlateTemplateType PlateType { get; }

    public Task<InstrumentQueryReply> GetData(IExecutionEngine engine)
    {
      return new InstrumentProcedureExecutor(this).GetData(engine);
    }
  }

  /// <summary>
  /// The check before a run: fetches the instrument's own answer, then checks the instrument's state against the session.
  /// </summary>
  public abstract class PreExecutionChecker<TRules>
    where TRules : IProtocolRules
  {
    /// <summary>
    /// Runs both parts; what they find goes into the list. True when both pass.
    /// </summary>
    public bool Run(IExecutionEngine engine, Session session, TRules rules, bool checkPlateBeforeExecution,
      List<PreExecutionInformation> information)
    {
      var fetched = Fetch(engine, session, rules, checkPlateBeforeExecution, information);
      var checkedState = Check(engine, session, rules, checkPlateBeforeExecution, information);
      return fetched && checkedState;
    }

    protected abstract bool Check(IExecutionEngine engine, Session session, TRules rules, bool checkPlateBeforeExecution,
      List<PreExecutionInformation> information);

    protected abstract bool Fetch(IExecutionEngine engine, Session session, TRules rules, bool checkPlateBeforeExecution,
      List<PreExecutionInformation> information);
  }
}
