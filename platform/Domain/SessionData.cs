namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public class User : Entity
  {
  }

  /// <summary>
  /// One measured value: a well's reading by a protocol step.
  /// </summary>
  public class Result : Entity
  {
    /// <summary>
    /// The result's position in the session's measurement data.
    /// </summary>
    public ulong ResultIndex { get; set; }

    public virtual Well Well { get; set; }

    public virtual ProtocolStep ProtocolStep { get; set; }

    public int EmissionWavelength { get; set; }

    public int ExcitationWavelength { get; set; }

    public double MeasurementValue { get; set; }

    public int WellPointX { get; set; }

    public int WellPointY { get; set; }

    public TimeSpan RelativeMeasurementTime { get; set; }

    public int Iteration { get; set; }

    public bool Saturation { get; set; }

    public bool NoFilterUsed { get; set; }

    /// <summary>
    /// Left out of the calculations by the user.
    /// </summary>
    public bool Disabled { get; set; }

    public double? DecayTime { get; set; }

    public double? Polarisation { get; set; }

    public double? GFactor { get; set; }
  }

  /// <summary>
  /// One entry of a run's log.
  /// </summary>
  public class ExecutionLog : Entity
  {
    public virtual Session Session { get; set; }

    public virtual User User { get; set; }

    public DateTime EntryTime { get; set; }

    public int Severity { get; set; }

    public int MessageType { get; set; }

    public bool IsControlStep { get; set; }

    public Guid StepId { get; set; }

    public string Message { get; set; }
  }

  public class AuditTrailSession : Entity
  {
  }

  public class SessionSignature : Entity
  {
  }

  /// <summary>
  /// Items saved in a file of their own beside the session.
  /// </summary>
  public class PersistenceContainer<T>
  {
    public PersistenceContainer()
    {
      Items = new List<T>();
    }

    public List<T> Items { get; set; }
  }

  /// <summary>
  /// The header of a session file: the hashes of its parts and the short indices that stand for plates and steps in
  /// the measurement and log data (0: none).
  /// </summary>
  public class SessionContainer
  {
    private Dictionary<int, Guid> _plateIds = new Dictionary<int, Guid>();
    private Dictionary<int, Guid> _stepIds = new Dictionary<int, Guid>();

    public SessionContainer()
    {
      Plates = new List<IntGuidPair>();
      Steps = new List<IntGuidPair>();
    }

    public string TempFolder { get; set; }

    public string OriginalLoadPath { get; set; }

    public byte[] SessionHash { get; set; }

    public byte[] MeasurementHash { get; set; }

    public byte[] DisabledHash { get; set; }

    public byte[] LogHash { get; set; }

    public byte[] AuditTrailHash { get; set; }

    public byte[] SignatureHash { get; set; }

    public List<IntGuidPair> Plates { get; set; }

    public List<IntGuidPair> Steps { get; set; }

    /// <summary>
    /// Reads the index lists after loading.
    /// </summary>
    public void InitDictionaries()
    {
      _plateIds = Plates.ToDictionary(p => p.Index, p => p.Id);
      _stepIds = Steps.ToDictionary(p => p.Index, p => p.Id);
    }

    /// <summary>
    /// Writes the index lists before saving.
    /// </summary>
    public void DictionariesToList()
    {
      Plates = _plateIds.Select(p => new IntGuidPair { Index = p.Key, Id = p.Value }).ToList();
      Steps = _stepIds.Select(p => new IntGuidPair { Index = p.Key, Id = p.Value }).ToList();
    }

    public Guid GetPlateId(int index)
    {
      return _plateIds.TryGetValue(index, out var id) ? id : Guid.Empty;
    }

    public Guid GetStepId(int index)
    {
      return _stepIds.TryGetValue(index, out var id) ? id : Guid.Empty;
    }

    public int GetPlateIndex(Guid plateId)
    {
      return GetIndex(_plateIds, plateId);
    }

    public int GetStepIndex(Guid stepId)
    {
      return GetIndex(_stepIds, stepId);
    }

    private static int GetIndex(Dictionary<int, Guid> ids, Guid id)
    {
      if (id == Guid.Empty)
      {
        return 0;
      }

      var found = ids.FirstOrDefault(p => p.Value == id);
      if (found.Value == id)
      {
        return found.Key;
      }

      var index = ids.Count + 1;
      ids[index] = id;
      return index;
    }

    public class IntGuidPair
    {
      public int Index { get; set; }

      public Guid Id { get; set; }
    }
  }

  public enum SaveOptions
  {
    Overwrite,
  }

  public enum ExportReportType
  {
    None,
  }
}
