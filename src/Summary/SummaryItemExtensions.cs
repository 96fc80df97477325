/*
 * Finds summary items by handle and reorders their rows by a layout's column sort settings.
 * FindItem searches the replicates first, then each step's items in order. SortSummaryRows walks
 * every handle in the layout's sort map, looks up its item and hands it to SortSummaryItem.
 * SortSummaryItem chains one ordering per sort column and writes the reordered rows back onto the
 * item.
 */
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Common;
using System;
using System.Collections.Generic;

namespace Brimerel.MIP.Reader.Domain.Summary
{
    public static class SummaryItemExtensions
    {
        public static SummaryItem FindItem(this SummaryResponse summary, SummaryItemHandle handle)
        {
            // Replicates are searched before steps, so a handle found in both resolves to the
            // replicate item.
            var item = summary.Replicates.FirstOrDefault(x => x.Handle.Equals(handle));
            if (item != null) return item;

            foreach (var step in summary.Steps)
            {
                item = step.Items.FirstOrDefault(x => x.Handle.Equals(handle));
                if (item != null) return item;
            }
            return null;
        }

        public static void SortSummaryRows(SummaryLayout layout, ref SummaryResponse summary)
        {

            foreach (var kvp in layout.ColumnFieldSortOrder)
            {
                // Handles with an empty sort list are skipped, and their rows keep their current
                // order.
                if (kvp.Value.Count <= 0) continue;

                var summaryItemHandle = kvp.Key;
                var columnSortInfos = kvp.Value;
                var summaryItem = FindItem(summary, summaryItemHandle);
                SortSummaryItem(columnSortInfos, ref summaryItem);
            }
        }

        private static void SortSummaryItem(IList<ColumnSortInfo> columnSort,
            ref SummaryItem item)
        {
            IOrderedEnumerable<IDictionary<string, SummaryCell>> result = null;
            foreach (var sort in columnSort)
            {
                var column = sort.ColumnField;
                var ascending = sort.Order == ColumnSortInfo.SortOrder.Ascending;
                // The first column is the primary key, and each later column only breaks ties. For
                // example, [Name ascending, Value descending] sorts by Name, then by Value
                // descending among rows with equal names.
                if (result == null)
                {
                    result = ascending
                        ? item.Rows.OrderBy(x => GetSortKey(x, column))
                        : item.Rows.OrderByDescending(x => GetSortKey(x, column));
                }
                else
                {
                    result = ascending
                        ? result.ThenBy(x => GetSortKey(x, column))
                        : result.ThenByDescending(x => GetSortKey(x, column));
                }
            }

            // ToList runs the deferred ordering and assigns the result as a new row list.
            item.Rows = result.ToList();
        }

        private static object GetSortKey(IDictionary<string, SummaryCell> row, string field)
        {
            row.TryGetValue(field, out var result);
            // A row without the column gets an empty-text cell as its key, so the key is never
            // null.
            return result ?? new SummaryCell(string.Empty);
        }
    }
}
