/*
 * Shared constants for the reader domain: a data-contract namespace, a sessions folder path,
 * measurement and dispensing limits, and the characters that carry meaning inside formula variable
 * names and so must stay out of sample names.
 */
using System.Collections.Generic;
using Brimerel.MIP.Platform.Common.FormulaCalculator.Symbols;

namespace Brimerel.MIP.Reader.Domain
{
    public static class ReaderCommonConstants
    {
        public const string SKANIT_READER_NAMESPACE = "http://schemas.datacontract.org/2004/07/Brimerel.MIP.Reader";

        /// <summary>
        /// A relative path with Windows separators, not a full folder location.
        /// </summary>
        public const string READER_SESSIONS_FOLDER = "Brimerel\\MIP\\Readers\\Sessions"; 

        //The lower and higher limit of wavelength allowed for PLC Measurement.
        public const int PLC_MEASUREMENT_WAVELENGTH_LOWER_NM = 900; 
        public const int PLC_MEASUREMENT_WAVELENGTH_HIGHER_NM = 975;
        
        public const decimal MIN_PLATE_PHYSICAL_Z_SIZE_FOR_DISPENSING_MM = 14.0m;

        /// <summary>
        /// Separates a sample name from a well part inside a variable name, as in
        /// ExtractSampleName.
        /// </summary>
        public static char VariableNameSeparator => '@';
        public static char VariableNameWildcardAll => '*';

        public static IEnumerable<char> ReservedChars
        {
            get
            {
                // Builds a new list on each read; IsSampleNameValid rejects any sample name
                // containing one of these four characters.
                return new List<char> { DefaultSymbols.VariableBracketLeft, DefaultSymbols.VariableBracketRight, VariableNameWildcardAll, VariableNameSeparator };
            }
        }

    }
}
