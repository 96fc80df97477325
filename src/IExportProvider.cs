/*
 * Extends the platform export contract with an export that turns sessions, audit trail,
 * signatures, run log, calculation results and summary into one byte array.
 */
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    public interface IExportProvider : Platform.Domain.IExportProvider
    {
        byte[] GetSessionsAsByteArray(IDomainTypeCatalog catalog, List<Session> sessions,
            IList<AuditTrailSession> auditTrailSessions, IList<SessionSignature> sessionSignatures,
            ISessionService platformSessionService, List<ReportExportType> exportTypes,
            ReportExportUiData uiData, IList<ExecutionLog> runLog, IResultTree calcResults,
            SummaryResponse summaryResponse, bool isDde);
    }
}
