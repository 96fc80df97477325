/*
 * Extends the platform reporting service with per-session exports to Excel, XML, PDF and plain
 * text, each returned as a byte array, plus a variant that fills an Excel template.
 */
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public interface IReportingService : Platform.Domain.IReportingService
    {
        /// <summary>
        /// Each export takes the session, the list of export types, UI data and a result service.
        /// </summary>
        byte[] GetExcelExport(Session session, List<ReportExportType> exportTypes, ReportExportUiData uiData, IResultService resultService);
        /// <summary>
        /// The bool reports success, and the exported bytes and an error message come back through
        /// out parameters; templateFileName names the template to fill.
        /// </summary>
        bool TryGetExcelExportToTemplate(Session session, List<ReportExportType> exportTypes, ReportExportUiData uiData,
            IResultService resultService, string templateFileName, out byte[] sessionsByteArray,
            out string errorMsg);
        byte[] GetXmlExport(Session session, List<ReportExportType> exportTypes, ReportExportUiData uiData, IResultService resultService);
        byte[] GetPdfExport(Session session, List<ReportExportType> exportTypes, ReportExportUiData uiData, IResultService resultService);
        byte[] GetTxtExport(Session session, List<ReportExportType> exportTypes, ReportExportUiData uiData, IResultService resultService);
        /// <summary>
        /// Only for development/test purposes. THIS API WILL NOT REMAIN!
        /// </summary>
        bool VerifyExcelFile(string path, byte[] verificationFileStream);
        /// <summary>
        /// Only for development/test purposes. THIS API WILL NOT REMAIN!
        /// </summary>
        byte[] ExportVerificationResults(string path, IResultTree calcResults, ReportExportUiData uiData, byte[] verificationFileStream);
    }
}
