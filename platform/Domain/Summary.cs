namespace Brimerel.MIP.Platform.Domain
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;

  /// <summary>
  /// The summary of a session's results: the replicates table and one group of tables per step.
  /// </summary>
  public class SummaryResponse
  {
    public List<SummaryItem> Replicates { get; } = new List<SummaryItem>();

    public List<SummaryStep> Steps { get; } = new List<SummaryStep>();
  }

  /// <summary>
  /// The summary tables of one step.
  /// </summary>
  public class SummaryStep
  {
    public List<SummaryItem> Items { get; } = new List<SummaryItem>();
  }

  /// <summary>
  /// One summary table: rows of cells keyed by column field.
  /// </summary>
  public class SummaryItem
  {
    public SummaryItemHandle Handle { get; set; }

    public List<IDictionary<string, SummaryCell>> Rows { get; set; } = new List<IDictionary<string, SummaryCell>>();
  }

  /// <summary>
  /// Names a summary table by the step or sample group it belongs to; equal by value.
  /// </summary>
  public class SummaryItemHandle
  {
    public Guid RelatedId { get; set; }

    public override bool Equals(object obj)
    {
      return obj is SummaryItemHandle other && other.RelatedId == RelatedId;
    }

    public override int GetHashCode()
    {
      return RelatedId.GetHashCode();
    }
  }

  /// <summary>
  /// The user's layout of the summary: the columns each table is sorted by, first key first.
  /// </summary>
  public class SummaryLayout
  {
    public Dictionary<SummaryItemHandle, List<ColumnSortInfo>> ColumnFieldSortOrder { get; set; } = new Dictionary<SummaryItemHandle, List<ColumnSortInfo>>();
  }

  /// <summary>
  /// A column a summary table is sorted by.
  /// </summary>
  public class ColumnSortInfo
  {
    public enum SortOrder
    {
      Ascending,
      Descending
    }

    public string ColumnField { get; set; }

    public SortOrder Order { get; set; }
  }

  /// <summary>
  /// A cell of a summary table. Cells sort numbers first, by value, then texts.
  /// </summary>
  public class SummaryCell : IComparable
  {
    private readonly string _text;

    public SummaryCell(string text)
    {
      _text = text ?? string.Empty;
    }

    public int CompareTo(object obj)
    {
      if (!(obj is SummaryCell other))
      {
        return 1;
      }

      var isNumber = double.TryParse(_text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value);
      var otherIsNumber = double.TryParse(other._text, NumberStyles.Float, CultureInfo.CurrentCulture, out var otherValue);
      if (isNumber && otherIsNumber)
      {
        return value.CompareTo(otherValue);
      }

      if (isNumber != otherIsNumber)
      {
        return isNumber ? -1 : 1;
      }

      return string.Compare(_text, other._text, StringComparison.CurrentCulture);
    }
  }
}
