namespace Brimerel.MIP.Platform.Common
{
  using System;

  public static class CommonHelpers
  {
    /// <summary>
    /// The well's name: the row's letters (A..Z, then AA, AB, ...) and the 1-based column, as "A1" or "H12".
    /// </summary>
    public static string GetWellAddress(int row, int numberOfRows, int column)
    {
      var letters = string.Empty;
      for (var r = row; r >= 0; r = (r / 26) - 1)
      {
        letters = (char)('A' + (r % 26)) + letters;
      }

      return letters + (column + 1);
    }

    /// <summary>
    /// Millimetres to instrument units (1/100 mm), rounded.
    /// </summary>
    public static uint ConvertMmToInstrumentUnits(decimal mm)
    {
      return (uint)Math.Round(mm * 100, MidpointRounding.AwayFromZero);
    }
  }
}
