using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Interface for details.
    /// </summary>
    public interface ISessionFacade : Platform.Domain.ISessionFacade
    {
        /// <summary>
        /// This event is invoked, when curves are updated regarding existence or their data.
        /// The curve there only carries the ID, but not the real data.
        /// </summary>
        event EventHandler<Curve> CurvesUpdated;
        /// <summary>
        /// This event is invoked, when K factors are updated regarding existence or their data.
        /// The K factors there only carries the IDs, but not the real data.
        /// </summary>
        event EventHandler<KFactor> KFactorsUpdated;
        /// <summary>
        /// This event is invoked to update calculations
        /// </summary>
        event EventHandler<IResultTree> CalculationsUpdated;
        /// <summary>
        /// This event is invoked to recalculate results after raw data updates 
        /// </summary>
        event EventHandler<GenericEvent<RecalculateResponse>> RecalculateResultsEvent;
        /// <summary>
        /// This event is invoked to disable/enable results
        /// </summary>
        event EventHandler<GenericEvent<bool>> SetResultDisableEvent;
        /// <summary>
        /// This event is invoked to get summary.
        /// </summary>
        event EventHandler<GenericEvent<SummaryResponse>> GetSummaryEvent;
        /// <summary>
        /// This event is invoked to save curves
        /// </summary>
        event EventHandler<GenericEvent<Curve>> CurveSavedEvent;
        /// <summary>
        /// This event is invoked to get curves
        /// </summary>
        event EventHandler<GenericEvent<IList<Curve>>> GetCurvesEvent;
        /// <summary>
        /// THIS API IS ONLY TEMPORARY AS RECALCULATION SHOULD HAPPEN BY THE PLATFORM UI!
        /// </summary>
        Task<RecalculateResponse> RecalculateResults(Session session, Guid requesterId = new Guid(), bool forceFullRecalc = true, bool bypassActualCalculation = false);

        /// <summary>
        /// This method is to check on which results a calculation step for this requester should actually revert (remove) results, because it has
        /// either nothing to revert, or needs to revert step results.
        /// This is async as it goes to (possibly) Device Gateway
        /// </summary>
        Task<IEnumerable<Guid>> GetItemsToRecalculate(Session session, Guid requesterId);

        /// <summary>
        /// Checks whether for this step, for one or other result something needs to be removed and thus recalculation is necessary.
        /// </summary>
        Task<bool> StepRemoveNeedsRecalculation(Session session, Guid requesterId);

        /// <summary>
        /// Applies the same disabled value to every id in resultIds; passing false enables them
        /// again.
        /// </summary>
        Task<bool> SetResultDisable(Session session, List<Guid> resultIds, bool disabled);
        /// <summary>
        /// This method will cause the <see cref="GetSummaryEvent"/> to return the current Summary.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="resultTree"></param>
        /// <returns>A task with the summary</returns>
        Task<SummaryResponse> GetSummary(Session session, IResultTree resultTree);

        /// <summary>
        /// Unlike the result and recalculation methods, saving a curve takes no Session argument.
        /// </summary>
        Task<Curve> SaveCurve(Curve curve);

        /// <summary>
        /// Retrieves all curves from the database that are compatibles with the given technology and instrument type
        /// </summary>
        /// <param name="technologyType">The technology type of the assay</param>
        /// <param name="instrumentType">The instrument of the assay</param>
        /// <returns>A collection of compatible curves</returns>
        Task<IList<Curve>> GetCompatibleCurves(MeasurementSuperTechnologyType technologyType, InstrumentType instrumentType);
        /// <summary>
        /// Get the available K Factors
        /// </summary>
        /// <returns>An enumerable with K factors</returns>
        Task<IEnumerable<KFactor>> GetKFactors();
    }
}
