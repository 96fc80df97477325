/*
 * Turns measured values and run log entries into comma-separated lines and back: ToCsv writes one
 * line, and FromCsv fills the same object from such a line, returning false instead of throwing
 * when the field count, the quoting or a number's format does not fit. Both go through Csv, which
 * writes and parses with the invariant culture, so a line reads back the same on a machine of any
 * culture. Plates and steps appear only as indices; ResultIndex and the Guid ids are never
 * written, and FromCsv leaves them as they are.
 */
namespace Brimerel.MIP.Platform.Instrument
{
  using System;
  using System.Globalization;
  using System.Linq;
  using Brimerel.MIP.Platform.Domain;

  /// <summary>
  /// Stored in a log line as its integer value, so the order of the members decides how lines
  /// already written read back.
  /// </summary>
  public enum MessageType
  {
    Message,
    RunStepTotalTime,
  }

  /// <summary>
  /// A value the instrument measured, as a line of the session's measurement data.
  /// </summary>
  public interface IMeasurementData
  {
    Guid ResultId { get; }

    ulong ResultIndex { get; set; }

    Guid PlateId { get; set; }

    int PlateIndex { get; set; }

    Guid StepID { get; set; }

    int StepIndex { get; set; }

    int WellX { get; set; }

    int WellY { get; set; }

    int WellPointX { get; set; }

    int WellPointY { get; set; }

    int Iteration { get; set; }

    bool Saturation { get; set; }

    double MeasurementValue { get; set; }

    TimeSpan RelativeMeasurementTime { get; set; }

    int ExcitationWavelength { get; set; }

    int EmissionWavelength { get; set; }

    bool NoFilterUsed { get; set; }

    double? DecayTime { get; set; }

    double? Polarisation { get; set; }

    double? GFactor { get; set; }

    string ToCsv();
  }

  /// <summary>
  /// An entry of the instrument's run log, as a line of the session's log.
  /// </summary>
  public interface IRunLogData
  {
    DateTime Time { get; set; }

    Severity Severity { get; set; }

    MessageType Type { get; set; }

    bool IsControlStep { get; set; }

    Guid StepId { get; set; }

    int StepIndex { get; set; }

    string Message { get; set; }

    string ToCsv();
  }

  /// <summary>
  /// A measured value; plate and step stand as indices in the line (culture-invariant CSV).
  /// </summary>
  public class MeasurementData : IMeasurementData
  {
    /// <summary>
    /// A new id for each object, never written to a line, so an entry read back by FromCsv gets an
    /// id different from the one that wrote the line.
    /// </summary>
    public Guid ResultId { get; } = Guid.NewGuid();

    public ulong ResultIndex { get; set; }

    public Guid PlateId { get; set; }

    public int PlateIndex { get; set; }

    public Guid StepID { get; set; }

    public int StepIndex { get; set; }

    public int WellX { get; set; }

    public int WellY { get; set; }

    public int WellPointX { get; set; }

    public int WellPointY { get; set; }

    public int Iteration { get; set; }

    public bool Saturation { get; set; }

    public double MeasurementValue { get; set; }

    public TimeSpan RelativeMeasurementTime { get; set; }

    public int ExcitationWavelength { get; set; }

    public int EmissionWavelength { get; set; }

    public bool NoFilterUsed { get; set; }

    public double? DecayTime { get; set; }

    public double? Polarisation { get; set; }

    public double? GFactor { get; set; }

    public string ToCsv()
    {
      // Sixteen fields in the order FromCsv reads them. Doubles use the round-trip format and the
      // time is written as ticks, so both come back exactly, and a null optional value becomes an
      // empty field: 0,2,3,1,0,0,1,False,0.5,150000000,485,520,False,,, is a 15 s reading with no
      // decay, polarisation or G factor.
      return Csv.Join(PlateIndex, StepIndex, WellX, WellY, WellPointX, WellPointY, Iteration, Saturation, MeasurementValue.ToString("R", CultureInfo.InvariantCulture),
        RelativeMeasurementTime.Ticks, ExcitationWavelength, EmissionWavelength, NoFilterUsed, DecayTime?.ToString("R", CultureInfo.InvariantCulture),
        Polarisation?.ToString("R", CultureInfo.InvariantCulture), GFactor?.ToString("R", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Reads a line written by <see cref="ToCsv"/>; false where it is no such line.
    /// </summary>
    public bool FromCsv(string line)
    {
      // No field is quoted and invariant numbers hold no comma, so a plain split is enough; Split
      // keeps trailing empty fields, which holds the count at 16.
      var f = line.Split(',');
      if (f.Length != 16)
      {
        return false;
      }

      // Properties are set one by one, so a field that fails part way leaves the earlier ones
      // already changed; only FormatException becomes false.
      try
      {
        PlateIndex = Csv.Int(f[0]);
        StepIndex = Csv.Int(f[1]);
        WellX = Csv.Int(f[2]);
        WellY = Csv.Int(f[3]);
        WellPointX = Csv.Int(f[4]);
        WellPointY = Csv.Int(f[5]);
        Iteration = Csv.Int(f[6]);
        Saturation = bool.Parse(f[7]);
        MeasurementValue = double.Parse(f[8], CultureInfo.InvariantCulture);
        RelativeMeasurementTime = TimeSpan.FromTicks(long.Parse(f[9], CultureInfo.InvariantCulture));
        ExcitationWavelength = Csv.Int(f[10]);
        EmissionWavelength = Csv.Int(f[11]);
        NoFilterUsed = bool.Parse(f[12]);
        DecayTime = Csv.Double(f[13]);
        Polarisation = Csv.Double(f[14]);
        GFactor = Csv.Double(f[15]);
        return true;
      }
      catch (FormatException)
      {
        return false;
      }
    }
  }

  /// <summary>
  /// A run log entry; the step stands as an index in the line (culture-invariant CSV, the message last and quoted).
  /// </summary>
  public class RunLogData : IRunLogData
  {
    public DateTime Time { get; set; }

    public Severity Severity { get; set; }

    public MessageType Type { get; set; }

    public bool IsControlStep { get; set; }

    public Guid StepId { get; set; }

    public int StepIndex { get; set; }

    public string Message { get; set; }

    public string ToCsv()
    {
      // The message goes last, in quotes with each quote doubled, so commas in it survive: He said
      // "hi", ok is written as "He said ""hi"", ok". A null message is written as an empty quoted
      // field and reads back as an empty string.
      return Csv.Join(Time.ToString("o", CultureInfo.InvariantCulture), (int)Severity, (int)Type, IsControlStep, StepIndex,
        "\"" + (Message ?? string.Empty).Replace("\"", "\"\"") + "\"");
    }

    /// <summary>
    /// Reads a line written by <see cref="ToCsv"/>; false where it is no such line.
    /// </summary>
    public bool FromCsv(string line)
    {
      // At most six parts, so every comma inside the message stays in the last field.
      var f = line.Split(new[] { ',' }, 6);
      if (f.Length != 6 || f[5].Length < 2 || !f[5].StartsWith("\"") || !f[5].EndsWith("\""))
      {
        return false;
      }

      try
      {
        Time = DateTime.Parse(f[0], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        // The casts take any integer, whether or not the enum defines it.
        Severity = (Severity)Csv.Int(f[1]);
        Type = (MessageType)Csv.Int(f[2]);
        IsControlStep = bool.Parse(f[3]);
        StepIndex = Csv.Int(f[4]);
        // Drops the enclosing quotes and turns each doubled quote back into one.
        Message = f[5].Substring(1, f[5].Length - 2).Replace("\"\"", "\"");
        return true;
      }
      catch (FormatException)
      {
        return false;
      }
    }
  }

  internal static class Csv
  {
    public static string Join(params object[] fields)
    {
      return string.Join(",", fields.Select(f => Convert.ToString(f, CultureInfo.InvariantCulture)));
    }

    public static int Int(string field)
    {
      return int.Parse(field, CultureInfo.InvariantCulture);
    }

    public static double? Double(string field)
    {
      // An empty field, as ToCsv writes for a null value, reads back as null.
      return field.Length == 0 ? (double?)null : double.Parse(field, CultureInfo.InvariantCulture);
    }
  }
}
