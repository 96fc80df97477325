/*
 * Extends the reader export provider with an Excel export that fills a template file given by its
 * path.
 */
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public interface IExcelProvider : IExportProvider
    {
        /// <summary>
        /// The bool reports success, and the exported bytes and an error message come back through
        /// out parameters.
        /// </summary>
        bool TryGetSessionsToTemplateAsByteArray(IDomainTypeCatalog catalog, List<Session> sessions,
            IList<AuditTrailSession> auditTrailSessions, IList<SessionSignature> sessionSignatures,
            List<ReportExportType> exportTypes, ReportExportUiData uiData,
            IList<ExecutionLog> runLog, IResultTree calcResults, SummaryResponse summaryResponse, bool isDde,
            string templateFilePath, out byte[] sessionsByteArray, out string errorMsg);
    }
}
