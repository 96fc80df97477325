namespace Brimerel.MIP.Platform.Domain
{
  /// <summary>
  /// The settings of one of the instrument's dispensers.
  /// </summary>
  public interface IDispenserParameters
  {
  }

  /// <summary>
  /// The volume the dispensers prime their tips with automatically.
  /// </summary>
  public class AutoPrimeVolume
  {
  }
}
