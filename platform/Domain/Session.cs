namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;

  [Flags]
  public enum SessionState
  {
    None = 0,
    Executing = 1,
    Executed = 2,
    ReadOnly = 4,
    Loaded = 8,
  }

  /// <summary>
  /// One run of a protocol on a plate layout with an instrument, and what it produced.
  /// </summary>
  public class Session : Entity
  {
    public virtual PlateLayout PlateLayout { get; set; }

    public virtual Protocol Protocol { get; set; }

    public virtual Instrument Instrument { get; set; }

    public SessionState State { get; set; }

    public bool IsExecutingOrExecuted => State.HasFlag(SessionState.Executing) || State.HasFlag(SessionState.Executed);
  }

  public enum InstrumentOption
  {
    Cuvette,
    Incubator,
  }

  /// <summary>
  /// The description of a reader instrument: its type and the options installed.
  /// </summary>
  public class Instrument : Entity
  {
    public Instrument()
    {
      InstalledOptions = new List<InstrumentOption>();
    }

    public virtual InstrumentType InstrumentType { get; set; }

    public List<InstrumentOption> InstalledOptions { get; set; }

    public bool IsCuvetteInstalled()
    {
      return InstalledOptions.Contains(InstrumentOption.Cuvette);
    }

    public bool IsIncubatorInstalled()
    {
      return InstalledOptions.Contains(InstrumentOption.Incubator);
    }
  }
}
