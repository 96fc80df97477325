namespace Brimerel.MIP.Platform.Domain
{
  /// <summary>
  /// The settings of an instrument's installed options beyond the incubator.
  /// </summary>
  public class InstrumentExtraSettings
  {
    /// <summary>
    /// The oxygen level the gas control keeps, in percent; 0 when it keeps none.
    /// </summary>
    public decimal GasControlOxygenLevel { get; set; }

    /// <summary>
    /// The carbon dioxide level the gas control keeps, in percent; 0 when it keeps none.
    /// </summary>
    public decimal GasControlCarbonDioxideLevel { get; set; }
  }
}
