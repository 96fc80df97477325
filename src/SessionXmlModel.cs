/*
 * Plain settings object for a session: XML data, a grouping switch, print, email and save choices
 * with their email address and export file, template and verification paths, a file write option,
 * and one tuple per report section.
 */
using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public class SessionXmlModel
    {
        public string XmlData { get; set; }
        public bool IsGroupingEnabled { get; set; }
        public bool IsPrintChecked { get; set; }
        public bool IsSendEmailChecked { get; set; }
        public bool IsSaveFileChecked { get; set; }
        public string SendToEmailAddress { get; set; }
        public string ExportFile { get; set; }

        public string TemplateFile { get; set; }
        public string VerificationFilePath { get; set; }

        public SaveOptions FileWriteOption { get; set; }

        /// <summary>
        /// Each tuple pairs an export report type with four flags and a step type.
        /// </summary>
        public List<Tuple<ExportReportType, bool, bool, bool,bool, StepType>> ReportResultSections { get; set; }
    }
}
