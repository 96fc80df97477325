namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using Brimerel.MIP.Platform.Common;

  /// <summary>
  /// A duration shown as a time of day in the UI and back.
  /// </summary>
  public static class DurationExtensions
  {
    public static DateTime? ToDurationDateTime(this TimeSpan? duration)
    {
      return duration.HasValue ? PlatformCommonConst.DATETIME_MIN + duration.Value : (DateTime?)null;
    }

    public static TimeSpan? ToDurationTimeSpan(this DateTime? time)
    {
      return time.HasValue ? time.Value - PlatformCommonConst.DATETIME_MIN : (TimeSpan?)null;
    }
  }
}
