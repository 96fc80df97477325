/*
 * Builds and parses the formula variable names that refer to samples and wells. A name is a symbol
 * wrapped in the DefaultSymbols brackets, where the symbol is a sample name optionally followed by
 * a separator and a well identifier; the To methods build these and the Extract methods recover
 * the sample part by cutting at the last separator. InsertActualVariable fills the wildcard
 * placeholders of a per-well formula with a concrete variable.
 */
using System;
using System.Linq;
using Brimerel.MIP.Platform.Common;
using Brimerel.MIP.Platform.Common.FormulaCalculator.Symbols;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Domain.Resources;

namespace Brimerel.MIP.Reader.Domain
{
    public static class ReaderCommonHelpers
    {
        public static string GetWellIdentifier(int x, int y, int numberOfRowsInPlate = 12)
        {
            // Arguments are passed on in the order y, row count, x.
            return CommonHelpers.GetWellAddress(y, numberOfRowsInPlate, x);
        }

        public static string ExtractSampleName(string variableName)
        {
            return ReaderCommonHelpers.ExtractSamplePart(variableName, ReaderCommonConstants.VariableNameSeparator);
        }

        public static string ExtractSamplePart(string variableName, char separatorChar)
        {
            string sample = ExtractSymbol(variableName).Trim();
            if (!string.IsNullOrWhiteSpace(sample))
            {
                // Cutting at the last separator keeps separators inside the name: with a space,
                // "My Std A1" gives "My Std".
                int i = sample.LastIndexOf(separatorChar);
                return (i != -1) ? sample.Substring(0, i) : sample;
            }

            // Also reached when the brackets enclose only whitespace, since the symbol is trimmed
            // first.
            throw new Exception("Could not parse sample name");
        }

        public static string GetLocalizedSampleType(SampleType type)
        {
            var enumType = type.GetType();
            var enumName = Enum.GetName(enumType, type);
            // The resource key is the enum type name, an underscore and the value name; an
            // undefined value has no name, giving a key ending in the underscore.
            string resourceName = string.Join("_", enumType.Name, enumName);
            return Reader_Domain.ResourceManager.GetString(resourceName);
        }

        public static string ExtractSymbol(string variableName)
        {
            if (!string.IsNullOrWhiteSpace(variableName))
            {
                int start = variableName.IndexOf(DefaultSymbols.VariableBracketLeft);
                if (start != -1)
                {
                    // The search for the closing bracket starts after the opening one, and only
                    // the first bracket pair is read; "x[Std1 A1]y" gives "Std1 A1", and "[]"
                    // gives an empty string.
                    int end = variableName.IndexOf(DefaultSymbols.VariableBracketRight, start + 1);
                    if (end != -1)
                    {
                        return variableName.Substring(start + 1, end - start - 1);
                    }
                }
            }

            throw new Exception("Could not parse variable name");
        }

        public static string ToVariableName(string sampleName)
        {
            if (string.IsNullOrWhiteSpace(sampleName))
            {
                throw new Exception("No sample");
            }

            return $"{DefaultSymbols.VariableBracketLeft}{sampleName}{DefaultSymbols.VariableBracketRight}";
        }

        public static string ToVariableName(string sampleName, int wellX, int wellY, int numberOfRowsInPlate = 12, char separator = ' ')
        {
            // Wraps the sample-plus-well symbol in brackets, giving the sample name, the separator
            // and the well identifier inside the bracket pair.
            return ReaderCommonHelpers.ToVariableName(ToSymbol(sampleName, wellX, wellY, numberOfRowsInPlate, separator));
        }

        public static string ToAverageVariableName(string sampleName)
        {
            return ReaderCommonHelpers.ToVariableName(sampleName);
        }

        public static string ToAllReplicatesVariableName(string sampleName)
        {
            // The " SET" suffix is split off again by ExtractSampleFromAllReplicatesVariableName,
            // which cuts at the last space.
            return ReaderCommonHelpers.ToVariableName($"{sampleName} SET");
        }

        public static string ExtractSampleFromAllReplicatesVariableName(string variableName)
        {
            return ReaderCommonHelpers.ExtractSamplePart(variableName, ' ');
        }

        public static string ExtractSampleFromReplicateVariableName(string variableName)
        {
            return ReaderCommonHelpers.ExtractSamplePart(variableName, ' ');
        }

        public static string ToSymbol(string sampleName, int wellX, int wellY, int numberOfRowsInPlate = 12, char separator = ' ')
        {
            if (string.IsNullOrWhiteSpace(sampleName))
            {
                throw new Exception("No sample");
            }

            return string.Format("{0}{1}{2}", sampleName, separator, ReaderCommonHelpers.GetWellIdentifier(wellX, wellY, numberOfRowsInPlate));
        }

        public static string ToSymbol(string sampleName)
        {
            if (string.IsNullOrWhiteSpace(sampleName))
            {
                throw new Exception("No sample");
            }

            return sampleName;
        }

        public static bool IsSampleNameValid(string sampleName)
        {
            // Whitespace inside a name is allowed; only empty or whitespace-only names and the
            // reserved characters are rejected.
            if (string.IsNullOrWhiteSpace(sampleName) || sampleName.IndexOfAny(ReaderCommonConstants.ReservedChars.ToArray()) != -1)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Inserts a variable to a general formula, which has an [*] as a placeholder.
        /// </summary>
        /// <param name="formula">General formula</param>
        /// <param name="actualVariable">Variable to insert, but if no variable is given, then only the sample name will be inserted in the placeholder.</param>
        /// <returns>Formula with the inserted variable/sample instead of the [*] placeholder.</returns>
        public static string InsertActualVariable(string formula, string actualVariable = null)
        {
            // The placeholder contains the end marker '*', then it's a forEachWell expression.
            if (!string.IsNullOrWhiteSpace(formula) && formula.IndexOf("*]") != -1)
            {
                if (!string.IsNullOrWhiteSpace(actualVariable))
                {                    
                    // Both the plain and the sample-wildcard placeholders are replaced by the
                    // whole variable.
                    string replacementString = formula.Replace("[*]", actualVariable).Replace("[*@*]", actualVariable);
                    
                    // This one has already replaced the [*] pattern, the only remaining is the wildCard.
                    if(replacementString.IndexOf("@*") != -1)
                    {
                        // Any remaining wildcard is filled with the well part of the variable,
                        // taken from its last space up to but not including its last character.
                        var index = actualVariable.LastIndexOf(' ');

                        if((index != -1) && (index < actualVariable.Length - 1))
                        {
                            // For "[Std1 A1]" the space is at index 5 and the length is 3, giving
                            // " A1", so "[Blank@*]" becomes "[Blank A1]".
                            var wellPattern = actualVariable.Substring(index, (actualVariable.Length - index - 1));
                            replacementString = replacementString.Replace("@*", wellPattern);
                        }
                    }

                    return replacementString;
                }

                // With no variable the formula is returned unchanged, placeholders included.
                return formula;
            }
        
            return formula;
        }
    }
}
