using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Every operation is scoped to one Session, so results of different sessions are requested and
    /// recalculated separately.
    /// </summary>
    public interface IResultService
    {
        /// <summary>
        /// One event fires per node and the other fires for the whole tree, so handlers that need
        /// the finished tree belong on CalculationsUpdated.
        /// </summary>
        event EventHandler<IResultTreeNode> CalculationReady;
        event EventHandler<IResultTree> CalculationsUpdated;

        /// <summary>
        /// Returns the calculation result for a session.
        /// </summary>
        IResultTree GetResultForSession(Session session);

        /// <summary>
        /// This method is called when a (temporary) parameter of the calculation has changed.
        /// The calculation chain is executed and CalculationsUpdated triggered at the end (not before!)
        /// CalculationsReady might be called multiple time while the calculation is progressed
        /// </summary>
        RecalculateResponse RecalculateResults(Session session, Guid triggerCalcId = new Guid(), bool forceFullRecalc = true, bool bypassActualCalculation = false);

        /// <summary>
        /// This method is to check on which results a calculation step for this requester should actually revert (remove) results, because it has
        /// either nothing to revert, or needs to revert step results.
        /// The returned list is "optimized", so ancestor results that will be recalculated are removed, if there was a calculation for a ancestor.
        /// </summary>
        IEnumerable<Guid> GetItemsToRecalculate(Session session, Guid requesterId);

        /// <summary>
        /// Checks whether for this step, for one or other result something needs to be removed and thus recalculation is necessary.
        /// </summary>
        bool StepRemoveNeedsRecalculation(Session session, Guid requesterId);

        /// <summary>
        /// layout defaults to null, so callers may omit it. The resultTree is passed in rather than
        /// looked up from the session.
        /// </summary>
        SummaryResponse GetSummary(Session session, IResultTree resultTree, SummaryLayout layout = null);
    }
}
