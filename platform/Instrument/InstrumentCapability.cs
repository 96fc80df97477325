namespace Brimerel.MIP.Platform.Instrument
{
  using System;

  /// <summary>
  /// Limits of the instruments' hardware.
  /// </summary>
  public static class InstrumentCapability
  {
    private static readonly TimeSpan MaximumShakeDuration = TimeSpan.FromHours(1);

    /// <summary>
    /// The longest shake, and its longest on and off times: the duration less 4 seconds.
    /// </summary>
    public static void GetShakeTimingMaximumValues(out TimeSpan duration, out TimeSpan onTime, out TimeSpan offTime)
    {
      duration = MaximumShakeDuration;
      onTime = MaximumShakeDuration - TimeSpan.FromSeconds(4);
      offTime = onTime;
    }
  }
}
