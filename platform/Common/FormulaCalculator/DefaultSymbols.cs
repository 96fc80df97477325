namespace Brimerel.MIP.Platform.Common.FormulaCalculator.Symbols
{
  /// <summary>
  /// The symbols of the formula language.
  /// </summary>
  public static class DefaultSymbols
  {
    /// <summary>
    /// Opens a variable name, as in "[S1]".
    /// </summary>
    public const char VariableBracketLeft = '[';

    /// <summary>
    /// Closes a variable name.
    /// </summary>
    public const char VariableBracketRight = ']';
  }
}
