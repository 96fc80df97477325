using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Checks an Excel verification file against sessions and writes calculated results into it.
    /// </summary>
    public interface IExcelVerificationProvider
    {
        bool VerifyExcelFile(List<Session> sessions, byte[] verificationFileStream);
        /// <summary>
        /// The verification file goes in as bytes and the result comes back as bytes.
        /// </summary>
        byte[] ExportResults(List<Session> sessions, IResultTree calcResults, ReportExportUiData uiData,
            byte[] verificationFile, bool isDde);
    }
}
