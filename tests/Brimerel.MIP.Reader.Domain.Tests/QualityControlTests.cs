/*
 * Tests for quality-control rule helpers and for sorting summary rows. QC rules are QCItem objects
 * whose formula fields hold bracketed variables. The tests check how variables are written, how
 * wildcards classify a rule, which fields a subject and comparison need for the rule to be
 * complete, and the sentence a rule renders as. The last tests put one summary item either in a
 * step or among the replicates, give the layout a sort order for that item's handle, and read back
 * the row order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain.Resources;
using Brimerel.MIP.Reader.Domain.Summary;
using Xunit;
using static Brimerel.MIP.Reader.Domain.QCComparison;
using static Brimerel.MIP.Reader.Domain.QCSubject;
using Q = Brimerel.MIP.Reader.Domain.QualityControlExtensionMethods;

namespace Brimerel.MIP.Reader.Domain.Tests
{
    public class QualityControlTests
    {
        /// <summary>
        /// Only fields whose letters appear in fields get a value, and the rest stay empty, so a
        /// test can drop one letter to check completeness. Order items are added with number 2
        /// first to show that reading them sorts by OrderNumber.
        /// </summary>
        private static QCItem Rule(QCSubject subject, QCComparison comparison, string fields = "XYLUCDR")
        {
            string Get(char c, string value) => fields.Contains(c) ? value : string.Empty;
            var rule = new QCItem
            {
                QCSubject = subject, Comparison = comparison, XFactor = Get('X', "[A]"), YFactor = Get('Y', "[B]"), LowerLimit = Get('L', "1"),
                UpperLimit = Get('U', "2"), CenterPoint = Get('C', "100"), MaxDeviation = Get('D', "10"), R2Limit = Get('R', "0.98"),
            };
            rule.OrderItems.Add(new QCOrderItem { OrderNumber = 2, Item = "[B]" });
            rule.OrderItems.Add(new QCOrderItem { OrderNumber = 1, Item = "[A]" });
            return rule;
        }

        [Fact]
        public void VariablesAreBracketedWithWellOrWildcardReservedCharsRefusedAndStrippedForUI()
        {
            // A name is wrapped in brackets, a well is joined with @, and the each-replicate form
            // uses * as the well. A name that itself contains @ is refused with ArgumentException.
            Assert.Equal("[Std1]", Q.ParseVariable("Std1"));
            Assert.Equal("[Std1@A1]", Q.ParseVariable("Std1", "A1"));
            Assert.Equal("[Temp@*]", Q.ParseRangeVariableEachReplicate("Temp"));
            // For display the brackets are removed and the @ becomes a space, while the rest of
            // the formula is kept.
            Assert.Equal("Std1 A1 / 2", Q.StripVariableTokensForUI("[Std1@A1] / 2"));
            Assert.Throws<ArgumentException>(() => Q.ParseVariable("Std@1"));
        }

        [Fact]
        public void RulesAreClassifiedByTheWildcardsInTheirFormulas()
        {
            // The flags are, in order: all samples, all-samples scope, each replicate of all
            // samples, and generic.
            bool[] Kinds(QCItem r) => new[] { r.IsRuleAllSamples(), r.IsScopeAllSamples(), r.IsRuleEachReplicateOfAllSamples(), r.IsRuleGeneric() };
            var generic = new QCItem { UpperLimit = "2 * [Temp@*]" };

            // [*] counts as all samples and as all-samples scope; [*@*] counts as scope, each
            // replicate and generic; a named sample with a * well is only generic; a fully named
            // variable is none of them.
            Assert.Equal(new[] { true, true, false, false }, Kinds(new QCItem { XFactor = "[*].Value" }));
            Assert.Equal(new[] { false, true, true, true }, Kinds(new QCItem { LowerLimit = "[*@*]" }));
            Assert.Equal(new[] { false, false, false, true }, Kinds(generic));
            Assert.Equal(new[] { false, false, false, false }, Kinds(new QCItem { XFactor = "[Std1@A1]" }));
            // The sample name comes from the generic [Temp@*] variable. A rule with no such
            // variable gives an empty string.
            Assert.Equal("Temp", generic.GetSampleNameForGenericReplicate());
            Assert.Equal(string.Empty, new QCItem { XFactor = "[Std1]" }.GetSampleNameForGenericReplicate());
        }

        // Values needed for Between, GreaterThan, LessThan and Within (or their inclusive forms).
        [Theory]
        [InlineData(AllSamples, false, "LU L U CD")]
        [InlineData(Average, true, "XLU XL XU XCD")]
        [InlineData(Value, false, "XLU XL XU XCD")]
        [InlineData(Difference, true, "XYLU XYL XYU XYCD")]
        [InlineData(R2, false, "R R R R")]
        public void RuleIsCompleteOnlyWithEveryValueItsSubjectAndComparisonNeed(QCSubject subject, bool inclusive, string needs)
        {
            // needs lists, for the four comparisons in order, the Rule letters each one requires.
            // For example, Average with BetweenInclusive needs X, L and U, while R2 needs only R
            // for every comparison.
            var comparisons = inclusive ? new[] { BetweenInclusive, GreaterThanOrEqual, LessThanOrEqual, WithinInclusive } : new[] { Between, GreaterThan, LessThan, Within };
            foreach (var (comparison, needed) in comparisons.Zip(needs.Split(' ')))
            {
                Assert.True(Rule(subject, comparison, needed).IsRuleComplete());
                // Removing any single required letter must make the rule incomplete, so no listed
                // field is optional.
                Assert.All(needed, c => Assert.False(Rule(subject, comparison, needed.Replace(c.ToString(), string.Empty)).IsRuleComplete()));
            }
        }

        [Fact]
        public void OrderItemsAreNonBlankItemsByNumberAndCompleteAnOrderRule()
        {
            var rule = Rule(QCSubject.Order, Between);
            // A blank item numbered 0 is dropped, so the items come back as [A] then [B] by
            // number, and with them the Order rule is complete.
            rule.OrderItems.Add(new QCOrderItem { OrderNumber = 0, Item = " " });

            Assert.Equal(new[] { "[A]", "[B]" }, rule.GetQCOrderItems());
            Assert.True(rule.IsRuleComplete());
            // An Order rule with no items is incomplete, and a null item list reads as empty
            // instead of throwing.
            Assert.False(new QCItem { QCSubject = QCSubject.Order }.IsRuleComplete());
            Assert.Empty(new QCItem { OrderItems = null }.GetQCOrderItems());
        }

        [Fact]
        public void RuleStringFillsItsTemplateWithLocalizedSubjectComparisonAndValues()
        {
            var rule = new QCItem { QCSubject = Average, Comparison = Between, XFactor = "[Std1]", LowerLimit = "0.5", UpperLimit = "1.5" };

            Assert.Equal("Average [Std1] Between 0.5 and 1.5", rule.GetQCRuleString().TrimEnd());
            // Assigning ExpressionAllSamples to XFactor renders as Each Sample in place of the
            // variable.
            rule.XFactor = Q.ExpressionAllSamples;
            Assert.Equal("Average Each Sample Between 0.5 and 1.5", rule.GetQCRuleString().TrimEnd());
        }

        [Theory]
        [InlineData(SD, GreaterThan, "SD [A] Greater than 1")]
        [InlineData(CV, Within, "CV [A] Within 10% of 100")]
        [InlineData(QCSubject.Order, Between, "[A] less than [B]")]
        [InlineData(Difference, BetweenInclusive, "Difference [A] [B] Between and including 1 and 2")]
        [InlineData(Difference, GreaterThan, "Difference [A] [B] Greater than 1")]
        [InlineData(Difference, WithinInclusive, "Difference [A] [B] Within and including 10% of 100")]
        [InlineData(AllSamples, Between, "All samples Between 1 and 2")]
        [InlineData(AllSamples, GreaterThan, "All samples Greater than 1")]
        [InlineData(AllSamples, Within, "All samples Within 10% of 100")]
        [InlineData(Value, LessThan, "Value [A] Less than 2")]
        [InlineData(Difference, LessThan, "Difference [A] [B] Less than 2")]
        [InlineData(AllSamples, LessThanOrEqual, "All samples Less than or equal to 2")]
        [InlineData(R2, GreaterThan, "R2 [A] Greater than 0.98")]
        public void EveryRuleTemplateReadsAsASentence(QCSubject subject, QCComparison comparison, string expected)
        {
            // Rule fills every field, so each template shows only the ones it uses: Within gives
            // the deviation, then the center point; Order joins its items and leaves out subject
            // and comparison.
            Assert.Equal(expected, Rule(subject, comparison).GetQCRuleString().TrimEnd());
        }

        [Fact]
        public void ComparisonStringIsTheTemplateFromTheComparisonOn()
        {
            // The expected texts show 1 and 2 filling the limits, and 10 and 100 the deviation and
            // center point. An Order rule has no comparison text and gives an empty string.
            string Comparison(QCSubject subject, QCComparison comparison) => Rule(subject, comparison).GetComparisonString(1, 2, 100, 10, 1).TrimEnd();

            Assert.Equal("Between 1 and 2", Comparison(Difference, Between));
            Assert.Equal("Within 10% of 100", Comparison(AllSamples, Within));
            Assert.Equal("Greater than 1", Comparison(R2, GreaterThan));
            Assert.Equal(string.Empty, Comparison(QCSubject.Order, Between));
        }

        [Fact]
        public void OrderStringJoinsTheItemsWithLessThanOrGivesTheErrorText()
        {
            Assert.Equal("[A] less than [B]", Rule(QCSubject.Order, Between).GetOrderString());
            // A rule with no order items gives the ERROR_ORDER resource text instead of an empty
            // string.
            Assert.Equal(Reader_Domain.ERROR_ORDER, new QCItem().GetOrderString());
        }

        [Fact]
        public void EverySubjectAndComparisonTranslates()
        {
            Assert.Equal("Greater than or equal to", GreaterThanOrEqual.Translate());
            // Every subject and comparison value must have a non-empty translation.
            Assert.All(Enum.GetValues<QCSubject>(), s => Assert.False(string.IsNullOrEmpty(s.Translate())));
            Assert.All(Enum.GetValues<QCComparison>(), c => Assert.False(string.IsNullOrEmpty(c.Translate())));
        }

        /// <summary>
        /// A single RelatedId shared by the summary item and its sort order entry.
        /// </summary>
        private static readonly Guid Id = Guid.NewGuid();

        private static Dictionary<string, SummaryCell> Row(string name, string value) =>
            new Dictionary<string, SummaryCell> { ["Name"] = new SummaryCell(name), ["Value"] = new SummaryCell(value) };

        // Sorts one item's rows by columns like "Value -Name" (- descending); gives the old row indexes.
        private static int[] Sort(bool inStep, string columns, params IDictionary<string, SummaryCell>[] rows)
        {
            // The item and the layout entry use two handle objects with the same RelatedId, so the
            // sort finds the item's order through an equal handle rather than the same object.
            var item = new SummaryItem { Handle = new SummaryItemHandle { RelatedId = Id }, Rows = rows.ToList() };
            var summary = new SummaryResponse();
            summary.Steps.Add(new SummaryStep());
            (inStep ? summary.Steps[0].Items : summary.Replicates).Add(item);
            var layout = new SummaryLayout();
            layout.ColumnFieldSortOrder.Add(new SummaryItemHandle { RelatedId = Id }, columns.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(c => new ColumnSortInfo { ColumnField = c.TrimStart('-'), Order = c[0] == '-' ? ColumnSortInfo.SortOrder.Descending : ColumnSortInfo.SortOrder.Ascending }).ToList());

            // The rows are read back from the same item object afterwards, so the test expects the
            // sort to reorder that item's Rows.
            SummaryItemExtensions.SortSummaryRows(layout, ref summary);

            // Each sorted row is mapped back to its input index by reference, giving the original
            // positions in their new order.
            return item.Rows.Select(r => Array.IndexOf(rows, r)).ToArray();
        }

        [Fact]
        public void SortSummaryRowsSortsAnItemsRowsByTheLayoutColumn()
        {
            // Values compare as numbers, so 3, 9, 10 gives rows 2, 1, 0, whereas as text 10 would
            // come before 3.
            Assert.Equal(new[] { 2, 1, 0 }, Sort(false, "Value", Row("a", "10"), Row("b", "9"), Row("c", "3")));
        }

        [Fact]
        public void StepItemRowsSortAscendingOrDescendingThenByTheNextColumn()
        {
            // Rows a and c tie on Value 1 and are ordered by Name descending, c first. An empty
            // column list leaves the input order unchanged.
            Assert.Equal(new[] { 2, 0, 1 }, Sort(true, "Value -Name", Row("a", "1"), Row("b", "2"), Row("c", "1")));
            Assert.Equal(new[] { 0, 1 }, Sort(true, string.Empty, Row("b", "2"), Row("a", "1")));
        }

        [Fact]
        public void CellsSortNumbersByValueThenTextsWithAMissingCellAsEmptyText()
        {
            // 9 and 10 come first as numbers. Texts follow, where the row with no Value cell
            // counts as empty text and so comes before x.
            Assert.Equal(new[] { 3, 1, 2, 0 }, Sort(false, "Value", Row("a", "x"), Row("b", "10"), new Dictionary<string, SummaryCell>(), Row("d", "9")));
        }
    }
}
