namespace Brimerel.MIP.Platform.Common
{
  using System;

  public static class PlatformCommonConst
  {
    /// <summary>
    /// The base time of a duration shown as a time of day: a duration is this time plus the span.
    /// </summary>
    public static readonly DateTime DATETIME_MIN = DateTime.MinValue;
  }
}
