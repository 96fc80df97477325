namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.Serialization;

  /// <summary>
  /// Flags: a state can combine bits, so test it with HasFlag. HasFlag(None) is always true, so
  /// test for None by equality.
  /// </summary>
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
    /// <summary>
    /// Held in fields behind Get/Set methods; the setters store whatever reference they are given,
    /// null included.
    /// </summary>
    private PersistenceContainer<AuditTrailSession> _auditTrail;
    private PersistenceContainer<SessionSignature> _signatures;
    private string _loadedPath;
    private uint _crc32;

    public virtual PlateLayout PlateLayout { get; set; }

    public virtual Protocol Protocol { get; set; }

    public virtual Instrument Instrument { get; set; }

    public virtual User User { get; set; }

    public virtual User ExecutedBy { get; set; }

    public DateTime? ExecutionStart { get; set; }

    public SessionState State { get; set; }

    /// <summary>
    /// The module's view settings, serialized.
    /// </summary>
    public string XmlData { get; set; }

    /// <summary>
    /// The measured values; saved beside the session, not in it.
    /// </summary>
    public virtual List<Result> Results { get; set; }

    /// <summary>
    /// The run's log; saved beside the session, not in it.
    /// </summary>
    public virtual List<ExecutionLog> ExecutionLogs { get; set; }

    /// <summary>
    /// Left out of data-contract serialization, so a deserialized session reads as not dirty until
    /// a caller sets the flag.
    /// </summary>
    [IgnoreDataMember]
    public bool IsDirty { get; set; }

    public bool IsExecuted => State.HasFlag(SessionState.Executed);

    /// <summary>
    /// True while a run is in progress as well as after it has finished.
    /// </summary>
    public bool IsExecutingOrExecuted => State.HasFlag(SessionState.Executing) || State.HasFlag(SessionState.Executed);

    public void SetReadOnlyFlag(bool readOnly)
    {
      // Sets or clears only the ReadOnly bit; Executing, Executed and Loaded stay as they were.
      State = readOnly ? State | SessionState.ReadOnly : State & ~SessionState.ReadOnly;
    }

    /// <summary>
    /// The file the session was loaded from or saved to.
    /// </summary>
    public string GetLoadedPath()
    {
      return _loadedPath;
    }

    public void SetLoadedPath(string path)
    {
      _loadedPath = path;
    }

    /// <summary>
    /// The checksum of the session's file when it was loaded or saved.
    /// </summary>
    public uint GetCrc32()
    {
      return _crc32;
    }

    public void SetCrc32(uint crc)
    {
      _crc32 = crc;
    }

    public PersistenceContainer<AuditTrailSession> GetAuditTrail()
    {
      return _auditTrail;
    }

    public void SetAuditTrail(PersistenceContainer<AuditTrailSession> auditTrail)
    {
      _auditTrail = auditTrail;
    }

    public bool HasAuditTrails()
    {
      // A missing container and an empty one both count as having no audit trail.
      return _auditTrail != null && _auditTrail.Items.Count > 0;
    }

    public PersistenceContainer<SessionSignature> GetSignatureContainer()
    {
      return _signatures;
    }

    public void SetSignatureContainer(PersistenceContainer<SessionSignature> signatures)
    {
      _signatures = signatures;
    }

    public bool HasSignatures()
    {
      // As with the audit trail, a null container and an empty one both mean no signatures.
      return _signatures != null && _signatures.Items.Count > 0;
    }
  }

  public enum InstrumentOption
  {
    Cuvette,
    Incubator,
    GasControl,
  }

  /// <summary>
  /// The description of a reader instrument: its type, the options installed and their settings.
  /// </summary>
  public class Instrument : Entity
  {
    public Instrument()
    {
      // Both are created here, so the Is...Installed checks and GetExtraSettings never see null
      // unless a caller assigns it.
      InstalledOptions = new List<InstrumentOption>();
      ExtraSettings = new InstrumentExtraSettings();
    }

    public virtual InstrumentType InstrumentType { get; set; }

    /// <summary>
    /// Only membership matters to the Is...Installed checks; a repeated option changes nothing
    /// there.
    /// </summary>
    public List<InstrumentOption> InstalledOptions { get; set; }

    /// <summary>
    /// The incubator's set point, in tenths of a degree Celsius; 0 when temperature control is off.
    /// </summary>
    public int IncubatorSetTemperature { get; set; }

    public bool IsCuvetteInstalled()
    {
      return InstalledOptions.Contains(InstrumentOption.Cuvette);
    }

    public bool IsIncubatorInstalled()
    {
      return InstalledOptions.Contains(InstrumentOption.Incubator);
    }

    public bool IsGasControlInstalled()
    {
      return InstalledOptions.Contains(InstrumentOption.GasControl);
    }

    /// <summary>
    /// The settings of the installed options beyond the incubator; a property, so that copies and session files keep them.
    /// </summary>
    public InstrumentExtraSettings ExtraSettings { get; set; }

    public InstrumentExtraSettings GetExtraSettings()
    {
      // Returns the same object as ExtraSettings, not a copy.
      return ExtraSettings;
    }
  }
}
