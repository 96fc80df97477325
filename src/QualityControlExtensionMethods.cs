namespace Brimerel.MIP.Reader.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Brimerel.MIP.Platform.Common.FormulaCalculator.Symbols;

    /// <summary>
    /// Extension methods added to the QCItem class.
    /// </summary>
    public static class QualityControlExtensionMethods
    {
        /// <summary>
        /// QC rule templates we have
        /// </summary>
        public enum RuleTemplate
        {
            /// <summary>
            /// X(n) Between Lower Limit and Upper Limit
            /// </summary>
            Template1,

            /// <summary>
            /// X(n) Greater than Lower Limit
            /// </summary>
            Template2,

            /// <summary>
            /// X(n) Within Y% of Center Point
            /// </summary>
            Template3,

            /// <summary>
            /// The Order of Wells must be (YourFormula) &gt; (YourFormula)
            /// </summary>
            Template4,

            /// <summary>
            /// ABs(X(n) - Y(n)) Between Lower Limit and Upper Limit 
            /// </summary>
            Template5,

            /// <summary>
            /// ABS(X(n) - Y(n)) Greater Than 40%
            /// </summary>
            Template6,

            /// <summary>
            /// ABS(X(n) - Y(n)) Within 40% of 100
            /// </summary>
            Template7,

            /// <summary>
            /// Between Lower Limit and Upper Limit of All Samples
            /// </summary>
            Template8,

            /// <summary>
            /// Greater Than Lower Limit of All Samples
            /// </summary>
            Template9,

            /// <summary>
            /// Within 40% of 100 of All Samples
            /// </summary>
            Template10,

            /// <summary>
            /// X(n) Less Than Upper Limit
            /// </summary>
            Template11,

            /// <summary>
            /// ABs(X(n) - Y(n)) Less Than 40%
            /// </summary>
            Template12,

            /// <summary>
            /// Less Than Upper Limit of All Samples
            /// </summary>
            Template13,

            /// <summary>
            /// X(n) R2 Greater than Lower Limit
            /// </summary>
            Template14,
        }

        /// <summary>
        /// Gets an expression for all samples (n).R1
        /// </summary>
        public static string ExpressionAllSamples
        {
            get
            {
                // This is built through DoParseVariable, so it skips the sample-name check in
                // ParseVariable. The result is VariableBracketLeft, the wildcard, then
                // VariableBracketRight, and it is rebuilt on every read.
                return DoParseVariable(new string(ReaderCommonConstants.VariableNameWildcardAll, 1));
            }
        }

        /// <summary>
        /// Gets an expression for each replicate of all samples (n)(n).R1
        /// </summary>
        public static string ExpressionEachReplicateOfAllSamples
        {
            get
            {
                // The two wildcards are joined by VariableNameSeparator inside the brackets. Its
                // start equals partialTokenAllSamples and its end equals partialTokenGeneric, so a
                // formula using this form also makes IsScopeAllSamples and IsRuleGeneric true.
                return DoParseVariable(new string(ReaderCommonConstants.VariableNameWildcardAll, 1), new string(ReaderCommonConstants.VariableNameWildcardAll, 1));
            }
        }

        /// <summary>
        /// Parses a variable for rangevariable : e.g. Sample_1_(*)
        /// </summary>
        /// <param name="sampleName">The sample name.</param>
        /// <returns>normally Sample_1_(*)</returns>
        public static string ParseRangeVariableEachReplicate(string sampleName)
        {
            // Unlike the Expression properties, this path validates sampleName and only uses the
            // wildcard as the well symbol.
            return ParseVariable(sampleName, new string(ReaderCommonConstants.VariableNameWildcardAll, 1));
        }

        /// <summary>
        /// Parses a variable : e.g. Sample_1(7)
        /// </summary>
        /// <param name="sampleName">The sample name.</param>
        /// <param name="wellSymbol">The well symbol.</param>
        /// <returns>normally Sample_1_7_</returns>
        public static string ParseVariable(string sampleName, string wellSymbol = null)
        {
            // An invalid name throws before any formatting is done.
            if (!ReaderCommonHelpers.IsSampleNameValid(sampleName))
            {
                throw new ArgumentException("Samplename is not valid");
            }

            // A null or whitespace wellSymbol gives the bracketed sample name alone, with no
            // separator.
            return DoParseVariable(sampleName, wellSymbol);
        }

        /// <summary>
        /// Returns true if QCItem has "all the necessary info" to evaluate the quality control rule.
        /// </summary>
        /// <param name="item">The QCItem that we're examining.</param>
        /// <returns>True if this rule "is complete", otherwise false.</returns>
        public static bool IsRuleComplete(this QCItem item)
        {
            // A comparison that matches none of the if-blocks in a case falls to that case's last
            // return. This covers LessThan and LessThanOrEqual, which need only the upper limit
            // plus the factors.
            switch (item.QCSubject)
            {
                // AllSamples rules need no XFactor; only the limits are checked.
                case QCSubject.AllSamples:
                    if (item.Comparison == QCComparison.Between || item.Comparison == QCComparison.BetweenInclusive)
                    {
                        return !string.IsNullOrEmpty(item.UpperLimit) && !string.IsNullOrEmpty(item.LowerLimit);
                    }

                    if (item.Comparison == QCComparison.GreaterThan || item.Comparison == QCComparison.GreaterThanOrEqual)
                    {
                        return !string.IsNullOrEmpty(item.LowerLimit);
                    }

                    if (item.Comparison == QCComparison.Within || item.Comparison == QCComparison.WithinInclusive)
                    {
                        return !string.IsNullOrEmpty(item.CenterPoint) && !string.IsNullOrEmpty(item.MaxDeviation);
                    }

                    return !string.IsNullOrEmpty(item.UpperLimit);

                // These four subjects share exactly the requirements used for Value below.
                case QCSubject.EachReplicate:
                case QCSubject.Average:
                case QCSubject.SD:
                case QCSubject.CV:
                    if (item.Comparison == QCComparison.Between || item.Comparison == QCComparison.BetweenInclusive)
                    {
                        return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.UpperLimit) && !string.IsNullOrEmpty(item.LowerLimit);
                    }

                    if (item.Comparison == QCComparison.GreaterThan || item.Comparison == QCComparison.GreaterThanOrEqual)
                    {
                        return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.LowerLimit);
                    }

                    if (item.Comparison == QCComparison.Within || item.Comparison == QCComparison.WithinInclusive)
                    {
                        return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.CenterPoint) && !string.IsNullOrEmpty(item.MaxDeviation);
                    }

                    return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.UpperLimit);

                case QCSubject.Value:
                    if (item.Comparison == QCComparison.Between || item.Comparison == QCComparison.BetweenInclusive)
                    {
                        return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.UpperLimit) && !string.IsNullOrEmpty(item.LowerLimit);
                    }

                    if (item.Comparison == QCComparison.GreaterThan || item.Comparison == QCComparison.GreaterThanOrEqual)
                    {
                        return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.LowerLimit);
                    }


                    if (item.Comparison == QCComparison.Within || item.Comparison == QCComparison.WithinInclusive)
                    {
                        return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.CenterPoint) && !string.IsNullOrEmpty(item.MaxDeviation);
                    }
                    return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.UpperLimit);

                // Difference needs YFactor as well as XFactor in every branch.
                case QCSubject.Difference:
                    if (item.Comparison == QCComparison.Between || item.Comparison == QCComparison.BetweenInclusive)
                    {
                        return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.YFactor) && !string.IsNullOrEmpty(item.UpperLimit) && !string.IsNullOrEmpty(item.LowerLimit);
                    }

                    if (item.Comparison == QCComparison.GreaterThan || item.Comparison == QCComparison.GreaterThanOrEqual)
                    {
                        return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.YFactor) && !string.IsNullOrEmpty(item.LowerLimit);
                    }


                    if (item.Comparison == QCComparison.Within || item.Comparison == QCComparison.WithinInclusive)
                    {
                        return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.YFactor) && !string.IsNullOrEmpty(item.CenterPoint) && !string.IsNullOrEmpty(item.MaxDeviation);
                    }
                    return !string.IsNullOrEmpty(item.XFactor) && !string.IsNullOrEmpty(item.YFactor) && !string.IsNullOrEmpty(item.UpperLimit);

                // Only the presence of items is checked, not their content. Any() throws if
                // OrderItems was set to null.
                case QCSubject.Order:
                    return item.OrderItems.Any();

                // R2 ignores Comparison entirely.
                case QCSubject.R2:
                    return !string.IsNullOrEmpty(item.R2Limit);

                // Subjects without a case count as complete, so a new QCSubject member passes
                // until a case is added.
                default:
                    return true;
            }
        }

        /// <summary>
        /// returns if a formula contains the pattern "X(*)", e.g. X(*).R1
        /// </summary>
        /// <param name="qcItem">The QC item.</param>
        /// <returns>true/false</returns>
        public static bool IsScopeAllSamples(this QCItem qcItem)
        {
            // partialTokenAllSamples is only the left bracket plus the wildcard. This matches both
            // the all-samples form and the each-replicate-of-all-samples form.
            return qcItem.GetFormulas().Any(f => HasPartialTokenAllSamples(f));
        }

        /// <summary>
        /// returns if a formula contains the pattern "(*)", e.g. (*).R1
        /// </summary>
        /// <param name="qcItem">The QC item.</param>
        /// <returns>true/false</returns>
        public static bool IsRuleAllSamples(this QCItem qcItem)
        {
            // This matches the full bracketed wildcard expression.
            return qcItem.GetFormulas().Any(f => HasTokenAllSamples(f));
        }

        /// <summary>
        /// returns if a formula contains the pattern "(*)(*)", e.g. (*)(*).R1
        /// </summary>
        /// <param name="qcItem">The QC item.</param>
        /// <returns>true/false</returns>
        public static bool IsRuleEachReplicateOfAllSamples(this QCItem qcItem)
        {
            return qcItem.GetFormulas().Any(f => HasTokenEachReplicateOfAllSamples(f));
        }

        /// <summary>
        /// returns if a formula contains the pattern "_(*)", e.g. Temperature_(*).R1
        /// </summary>
        /// <param name="qcItem">The QC item.</param>
        /// <returns>true/false</returns>
        public static bool IsRuleGeneric(this QCItem qcItem)
        {
            // R2Limit is not in GetFormulas, so it is never inspected by this or the other scope
            // checks.
            return qcItem.GetFormulas().Any(f => HasPartialTokenGeneric(f));
        }

        /// <summary>
        /// returns if a formula contains the pattern "_(*)", e.g. Temperature_(*).R1
        /// </summary>
        /// <param name="formula">A formula.</param>
        /// <returns>true/false</returns>
        public static bool IsFormulaGeneric(string formula)
        {
            return HasPartialTokenGeneric(formula);
        }

        /// <summary>
        /// Gets the samplename for generic (*) rules (without the _(*), returns Temperature)
        /// </summary>
        /// <param name="qcItem">The QC item.</param>
        /// <returns>Samplename e.g. Temperature</returns>
        public static string GetSampleNameForGenericReplicate(this QCItem qcItem)
        {
            // The first non-blank result wins, in GetFormulas order: XFactor, YFactor, LowerLimit,
            // UpperLimit, CenterPoint, MaxDeviation.
            foreach (var formula in qcItem.GetFormulas())
            {
                var result = GetSampleNameForGeneric(formula);
                if (!string.IsNullOrWhiteSpace(result))
                {
                    return result;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the formulas of the QC item.
        /// </summary>
        /// <param name="qcItem">The QC item.</param>
        /// <returns>The formulas.</returns>
        public static IEnumerable<string> GetFormulas(this QCItem qcItem)
        {
            // This order fixes the precedence in GetSampleNameForGenericReplicate. Entries may be
            // null if a property was set to null; the token helpers test for that before
            // searching.
            return new List<string>()
            {
                 qcItem.XFactor,
                 qcItem.YFactor,
                 qcItem.LowerLimit,
                 qcItem.UpperLimit,
                 qcItem.CenterPoint,
                 qcItem.MaxDeviation
            };
        }

        /// <summary>
        /// Gets the non-empty order items, sorted by their order number.
        /// </summary>
        /// <param name="qcItem">The QC item.</param>
        /// <returns>The order items.</returns>
        public static IEnumerable<string> GetQCOrderItems(this QCItem qcItem)
        {
            // Sorting happens before blank items are dropped. OrderBy is stable, so equal
            // OrderNumbers keep their list order. Example: (2,"B"), (1,"A"), (3," ") yields "A",
            // "B". The query is lazy and is re-run on each enumeration.
            return qcItem.OrderItems == null ? new List<string>() : qcItem.OrderItems.OrderBy(o => o.OrderNumber).Select(s => s.Item).Where(w => !string.IsNullOrWhiteSpace(w));
        }

        /// <summary>
        /// Gets the display text of the QC rule.
        /// </summary>
        /// <param name="qcItem">The QC item.</param>
        /// <returns>The rule text.</returns>
        public static string GetQCRuleString(this QCItem qcItem)
        {
            StringBuilder sb = new StringBuilder();
            var rule = GetQCRuleTemplate(qcItem);
            if (rule == null)
            {
                return string.Empty;
            }

            // The template is a '|'-separated list. The single digits 0 to 9 are placeholders, and
            // any other token is copied as it stands.
            var tokens = rule.Split('|');

            foreach (var token in tokens)
            {
                switch (token)
                {
                    case "0":
                        // Enum ToString gives the member name, so the resource keys must match the
                        // QCSubject member names. A missing key gives null, and Append(null) adds
                        // nothing.
                        sb.Append(Resources.Reader_Domain.ResourceManager.GetString(qcItem.QCSubject.ToString()));
                        break;
                    case "1":
                        sb.Append(qcItem.GetXFactorString());
                        break;
                    case "2":
                        // Resource keys must match the QCComparison member names, as for the
                        // subject above.
                        sb.Append(Resources.Reader_Domain.ResourceManager.GetString(qcItem.Comparison.ToString()));
                        break;
                    case "3":
                        sb.Append(qcItem.GetLowerLimitString());
                        break;
                    case "4":
                        sb.Append(qcItem.GetUpperLimitString());
                        break;
                    case "5":
                        sb.Append(qcItem.GetYFactorString());
                        break;
                    case "6":
                        sb.Append(qcItem.GetMaxDeviationString());
                        break;
                    case "7":
                        sb.Append(qcItem.GetOrderString());
                        break;
                    case "8":
                        sb.Append(qcItem.GetCenterString());
                        break;
                    case "9":
                        sb.Append(qcItem.GetR2LimitString());
                        break;
                    default:
                        sb.Append(token);
                        break;
                }

                // A space follows every token, including the last one, so the result always ends
                // with a space.
                sb.Append(' ');
            }

            // The replacement covers the whole text, so a factor or limit formula containing
            // ExpressionAllSamples also shows the EachSample text.
            return ReplaceEachSampleForUI(sb.ToString());
        }

        /// <summary>
        /// Gets the comparison part of the rule, filled with the given values.
        /// </summary>
        /// <param name="qcItem">The QC item.</param>
        /// <param name="lower">The Lower limit.</param>
        /// <param name="upper">The Upper limit.</param>
        /// <param name="center">The Center Point.</param>
        /// <param name="delta">The Max. deviation.</param>
        /// <param name="r2">The R2 limit</param>
        /// <returns>The comparison text.</returns>
        public static string GetComparisonString(this QCItem qcItem, double lower, double upper, double center, double delta, double r2)
        {
            StringBuilder sb = new StringBuilder();
            // A missing resource string yields null. Unknown subject/comparison pairs throw inside
            // GetQCRuleTemplate instead.
            var rule = GetQCRuleTemplate(qcItem);
            if (rule == null)
            {
                return string.Empty;
            }

            var tokens = rule.Split('|');
            // Every token before "2" is dropped, so the output starts at the comparison word.
            bool beforeComparison = true;

            foreach (var token in tokens)
            {
                switch (token)
                {
                    case "2":
                        beforeComparison = false;
                        sb.Append(Resources.Reader_Domain.ResourceManager.GetString(qcItem.Comparison.ToString()));
                        break;
                    case "3":
                        // Interpolation formats the double with the current culture, so the
                        // decimal separator follows the thread culture.
                        sb.Append($"{lower}");
                        break;
                    case "4":
                        sb.Append($"{upper}");
                        break;
                    case "6":
                        // Example: delta 40 gives "40%".
                        sb.Append($"{delta}%");
                        break;
                    case "8":
                        sb.Append($"{center}");
                        break;
                    case "9":
                        sb.Append($"{r2}");
                        break;
                    // Only 3, 4, 6, 8 and 9 are filled with values. Any other token after the
                    // comparison is copied as the raw token.
                    default:
                        if (!beforeComparison)
                        {
                            sb.Append(token);
                        }

                        break;
                }

                // Spaces are added only once the comparison is reached, and one follows the last
                // token.
                if (!beforeComparison)
                {
                    sb.Append(' ');
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Replaces the "(*)" tokens with Each Sample.
        /// </summary>
        /// <param name="formula">The formula.</param>
        /// <returns>The new string.</returns>
        public static string ReplaceEachSampleForUI(string formula)
        {
            // A null formula throws NullReferenceException.
            return formula.Replace(ExpressionAllSamples, Resources.Reader_Domain.EachSample);
        }

        /// <summary>
        /// <param name="formula">"[A(B, C, D)].Value / index"</param>
        /// a formula containing tokens
        /// <returns>Normally "A B C D Value / index"</returns>
        /// formula with all VariableTokens stripped
        /// </summary>
        public static string StripVariableTokensForUI(string formula)
        {
            // This removes both bracket characters everywhere and turns each VariableNameSeparator
            // into a space.
            return formula.Replace(new string(DefaultSymbols.VariableBracketLeft, 1), string.Empty).Replace(new string(DefaultSymbols.VariableBracketRight, 1), string.Empty).Replace(new string(ReaderCommonConstants.VariableNameSeparator, 1), new string(' ', 1));
        }

        /// <summary>
        /// Given The QC item type and QC Comparison, figures out which formatting string from Reader.Domain.resx should be used.
        /// </summary>
        /// <param name="qcItem">The QCItem that we're examining.</param>
        /// <returns>The format string used by the QC rule output.</returns>
        public static string GetQCRuleTemplate(this QCItem qcItem)
        {
            // A subject/comparison pair with no template throws ArgumentOutOfRangeException.
            return GetRuleTemplateString(QualityControlExtensionMethods.GetQCRuleTemplate(qcItem.QCSubject, qcItem.Comparison));
        }

        /// <summary>
        /// Formats the scope of this rule.
        /// </summary>
        /// <param name="qc">The QCItem that this is being run on.</param>
        /// <returns>The scope portion of the QCItem.</returns>
        public static string GetXFactorString(this QCItem qc)
        {
            return qc.XFactor;
        }

        /// <summary>
        /// Formats the Y factor of this rule.
        /// </summary>
        /// <param name="qc">The QCItem that this is being run on.</param>
        /// <returns>The Y factor portion of the QCItem.</returns>
        public static string GetYFactorString(this QCItem qc)
        {
            return qc.YFactor;
        }

        /// <summary>
        /// Formats the lower limit of this rule.
        /// </summary>
        /// <param name="qc">The QCItem that this is being run on.</param>
        /// <returns>The lower limit portion of the QCItem.</returns>
        public static string GetLowerLimitString(this QCItem qc)
        {
            return qc.LowerLimit;
        }

        /// <summary>
        /// Formats the upper limit of this rule.
        /// </summary>
        /// <param name="qc">The QCItem that this is being run on.</param>
        /// <returns>The upper limit portion of the QCItem.</returns>
        public static string GetUpperLimitString(this QCItem qc)
        {
            return qc.UpperLimit;
        }

        /// <summary>
        /// Formats the center point of this rule.
        /// </summary>
        /// <param name="qc">The QCItem that this is being run on.</param>
        /// <returns>The center point portion of the QCItem.</returns>
        public static string GetCenterString(this QCItem qc)
        {
            return qc.CenterPoint;
        }

        /// <summary>
        /// Formats the R2 limit of this rule.
        /// </summary>
        /// <param name="qc">The QCItem that this is being run on.</param>
        /// <returns>The R2 limit portion of the QCItem.</returns>
        public static string GetR2LimitString(this QCItem qc)
        {
            // Interpolation turns a null R2Limit into an empty string, so this never returns null.
            return $"{qc.R2Limit}";
        }

        /// <summary>
        /// Formats the max. deviation of this rule as a percentage.
        /// </summary>
        /// <param name="qc">The QCItem that this is being run on.</param>
        /// <returns>The max. deviation portion of the QCItem.</returns>
        public static string GetMaxDeviationString(this QCItem qc)
        {
            // '%' is always appended, so an empty MaxDeviation shows as just "%".
            return $"{qc.MaxDeviation}%";
        }

        /// <summary>
        /// Formats the order items of this rule.
        /// </summary>
        /// <param name="qc">The QCItem that this is being run on.</param>
        /// <returns>The order portion of the QCItem.</returns>
        public static string GetOrderString(this QCItem qc)
        {
            StringBuilder sb = new StringBuilder();

            var items = qc.GetQCOrderItems();
            // Count() and First() each run the lazy query again.
            if (items != null && items.Count() > 0)
            {
                sb.Append(items.First());
                foreach (var item in items.Skip(1))
                {
                    // Example: "A", "B", "C" gives "A", then the OrderSeparatorLessThan text and
                    // "B", then the separator and "C", with single spaces between parts.
                    sb.AppendFormat(" {0} {1}", Resources.Reader_Domain.OrderSeparatorLessThan, item);
                }

                return sb.ToString();
            }

            // When no usable order item exists, the localized ERROR_ORDER text is returned instead
            // of an empty string.
            return Resources.Reader_Domain.ERROR_ORDER;
        }

        /// <summary>
        /// Translates the QCSubject.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>A string version of the QCSubject.</returns>
        public static string Translate(this QCSubject subject)
        {
            // Resource keys must equal the enum member names. A missing key returns null.
            return Resources.Reader_Domain.ResourceManager.GetString(subject.ToString());
        }

        /// <summary>
        /// Translates the QCComparison.
        /// </summary>
        /// <param name="comparison">The comparison.</param>
        /// <returns>A string version of the QCComparison.</returns>
        public static string Translate(this QCComparison comparison)
        {
            return Resources.Reader_Domain.ResourceManager.GetString(comparison.ToString());
        }

        /// <summary>
        /// Gets the rule template depending on the specified ruleTemplate
        /// <param name="template">specified ruleTemplate</param>
        /// <returns>RuleTemplateString</returns >
        /// </summary>
        private static string GetRuleTemplateString(RuleTemplate template)
        {
            switch (template)
            {
                case RuleTemplate.Template1:
                    return Resources.Reader_Domain.Format1;
                case RuleTemplate.Template2:
                    return Resources.Reader_Domain.Format2;
                case RuleTemplate.Template3:
                    return Resources.Reader_Domain.Format3;
                case RuleTemplate.Template4:
                    return Resources.Reader_Domain.Format4;
                case RuleTemplate.Template5:
                    return Resources.Reader_Domain.Format5;
                case RuleTemplate.Template6:
                    return Resources.Reader_Domain.Format6;
                case RuleTemplate.Template7:
                    return Resources.Reader_Domain.Format7;
                case RuleTemplate.Template8:
                    return Resources.Reader_Domain.Format8;
                case RuleTemplate.Template9:
                    return Resources.Reader_Domain.Format9;
                case RuleTemplate.Template10:
                    return Resources.Reader_Domain.Format10;
                case RuleTemplate.Template11:
                    return Resources.Reader_Domain.Format11;
                case RuleTemplate.Template12:
                    return Resources.Reader_Domain.Format12;
                case RuleTemplate.Template13:
                    return Resources.Reader_Domain.Format13;
                case RuleTemplate.Template14:
                    return Resources.Reader_Domain.Format14;
                default:
                    // A new RuleTemplate member needs a case here, or it throws.
                    throw new ArgumentOutOfRangeException("Unknown rule template");
            }
        }

        /// <summary>
        /// Determines which QC Rule template this combination should use.
        /// <param name="subject">specify the qc subject</param>
        /// <param name="comparison">specify the qc comparison</param>
        /// <returns>One of the RuleTemplate enum vals.</returns>
        /// </summary>
        private static RuleTemplate GetQCRuleTemplate(QCSubject subject, QCComparison comparison)
        {
            // Order and R2 choose their template without looking at comparison.
            if (subject == QCSubject.Order)
            {
                return RuleTemplate.Template4;
            }
            else if (subject == QCSubject.R2)
            {
                return RuleTemplate.Template14;
            }

            if (subject == QCSubject.AllSamples)
            {
                // An AllSamples comparison outside these cases leaves the switch and reaches the
                // throw below.
                switch (comparison)
                {
                    case QCComparison.Between:
                    case QCComparison.BetweenInclusive:
                        return RuleTemplate.Template8;
                    case QCComparison.GreaterThan:
                    case QCComparison.GreaterThanOrEqual:
                        return RuleTemplate.Template9;
                    case QCComparison.LessThan:
                    case QCComparison.LessThanOrEqual:
                        return RuleTemplate.Template13;
                    case QCComparison.Within:
                    case QCComparison.WithinInclusive:
                        return RuleTemplate.Template10;
                }
            }
            else
            {
                switch (comparison)
                {
                    case QCComparison.Between:
                    case QCComparison.BetweenInclusive:
                        // Difference gets its own templates; every other subject shares the
                        // single-factor ones.
                        return subject == QCSubject.Difference ? RuleTemplate.Template5 : RuleTemplate.Template1;
                    case QCComparison.GreaterThan:
                    case QCComparison.GreaterThanOrEqual:
                        return subject == QCSubject.Difference ? RuleTemplate.Template6 : RuleTemplate.Template2;
                    case QCComparison.LessThan:
                    case QCComparison.LessThanOrEqual:
                        return subject == QCSubject.Difference ? RuleTemplate.Template12 : RuleTemplate.Template11;
                    case QCComparison.Within:
                    case QCComparison.WithinInclusive:
                        return subject == QCSubject.Difference ? RuleTemplate.Template7 : RuleTemplate.Template3;
                }
            }

            // This is reached by any comparison value without a case in the switch above.
            throw new ArgumentOutOfRangeException("Could not figure out rule template");
        }

        /// <summary>
        /// Assemble the variable with simple format as the follows: 
        /// <para>SampleName_Well_Replicate_</para>
        /// <para>SampleName_Well_</para>
        /// Or with other format for the wildcard (*).
        /// <para>SampleName_*_Replicate</para>
        /// <para>SampleName_</para>
        /// </summary>
        /// <param name="sampleName">The sample name.</param>
        /// <param name="wellSymbol">The well index.</param>
        /// <returns>The variable string.</returns>
        private static string DoParseVariable(string sampleName, string wellSymbol = null)
        {
            // Example: "Sample_1" with well "7" gives VariableBracketLeft, Sample_1,
            // VariableNameSeparator, 7, VariableBracketRight.
            var innerStr = string.IsNullOrWhiteSpace(wellSymbol) ? sampleName : string.Format("{0}{1}{2}", sampleName, ReaderCommonConstants.VariableNameSeparator, wellSymbol);
            return string.Format("{0}{1}{2}", DefaultSymbols.VariableBracketLeft, innerStr, DefaultSymbols.VariableBracketRight);
        }

        /// <summary>
        /// Determines whether the specified tokens has partial token all samples.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <returns>
        ///   <c>true</c> if the specified tokens has partial token all samples; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasPartialTokenAllSamples(string tokens)
        {
            // Null or whitespace input returns false before IndexOf is reached.
            return !string.IsNullOrWhiteSpace(tokens) && tokens.IndexOf(partialTokenAllSamples) != -1;
        }

        /// <summary>
        /// Determines whether the specified tokens has token for each replicate all sample.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <returns>
        ///   <c>true</c> if the specified tokens has token for each replicate all sample; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasTokenEachReplicateOfAllSamples(string tokens)
        {
            return !string.IsNullOrWhiteSpace(tokens) && tokens.IndexOf(ExpressionEachReplicateOfAllSamples) != -1;
        }

        /// <summary>
        /// Determines whether the specified tokens has token all samples.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <returns>
        ///   <c>true</c> if the specified tokens has token all samples; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasTokenAllSamples(string tokens)
        {
            return !string.IsNullOrWhiteSpace(tokens) && tokens.IndexOf(ExpressionAllSamples) != -1;
        }

        /// <summary>
        /// Determines whether the specified tokens has partial token generic.
        /// </summary>
        /// <param name="tokens">The tokens.</param>
        /// <returns>
        ///   <c>true</c> if the specified tokens has partial token generic; otherwise, <c>false</c>.
        /// </returns>
        private static bool HasPartialTokenGeneric(string tokens)
        {
            return !string.IsNullOrWhiteSpace(tokens) && tokens.IndexOf(partialTokenGeneric) != -1;
        }

        /// <summary>
        /// Gets the name of the sample for generic (*) replicate.
        /// </summary>
        /// <param name="formula">The formula.</param>
        /// <returns>The sample name, or an empty string if none is found.</returns>
        private static string GetSampleNameForGeneric(string formula)
        {
            if (!string.IsNullOrWhiteSpace(formula))
            {
                // Only the first occurrence is used.
                var index = formula.IndexOf(partialTokenEachReplicate);
                if (index != -1)
                {
                    // The search runs backward from the match, so it finds the bracket that opens
                    // that same variable.
                    var prevBracket = formula.LastIndexOf(DefaultSymbols.VariableBracketLeft, index);
                    if (prevBracket != -1)
                    {
                        // Example: VariableBracketLeft, "Temperature", then
                        // partialTokenEachReplicate, then ".R1" yields "Temperature". A match with
                        // no earlier left bracket yields an empty string.
                        return formula.Substring(prevBracket + 1, index - prevBracket - 1);
                    }
                }
            }

            return string.Empty;
        }

        // the partial token: "_(*)" for Temperature_(*).R1
        private static string partialTokenEachReplicate = string.Format("{0}{1}{2}", ReaderCommonConstants.VariableNameSeparator, ReaderCommonConstants.VariableNameWildcardAll, DefaultSymbols.VariableBracketRight);
        /// <summary>
        /// Static fields initialize in textual order. This line must stay below
        /// partialTokenEachReplicate; placed above it, it would capture null and IndexOf would
        /// throw.
        /// </summary>
        private static string partialTokenGeneric = partialTokenEachReplicate;
        /// <summary>
        /// This has no closing bracket, so it matches any variable whose name starts with the
        /// wildcard.
        /// </summary>
        private static string partialTokenAllSamples = string.Format("{0}{1}", DefaultSymbols.VariableBracketLeft, ReaderCommonConstants.VariableNameWildcardAll);
    }
}
