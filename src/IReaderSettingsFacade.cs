using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// Adds curve management to the platform settings facade. CanDeleteCurve is a separate check
    /// from DeleteCurve, so ask it before deleting. GetCurves is documented to return null on
    /// failure rather than an empty list, so callers must null-check it before iterating.
    /// </summary>
    public interface IReaderSettingsFacade : ISettingsFacade
    {
        /// <summary>
        /// Event exposing when curves are updated
        /// </summary>
        event EventHandler<Curve> CurvesUpdated;
        /// <summary>
        /// This event is invoked to delete curve
        /// </summary>
        event EventHandler<GenericEvent<bool>> DeleteCurveEvent;
        /// <summary>
        /// This event is invoked to get curves
        /// </summary>
        event EventHandler<GenericEvent<IList<Curve>>> GetCurvesEvent;

        /// <summary>
        /// Method to delete a curve
        /// </summary>
        /// <param name="curve">the curve to delete</param>
        /// <returns>A task with a boolean representing the success of the operation</returns>
        Task<bool> DeleteCurve(Curve curve);

        /// <summary>
        /// This method add a request to check if a curve can be deleted
        /// </summary>
        /// <param name="curve">The selected curve</param>
        /// <returns>A task with a boolean representing the success of the operation </returns>
        Task<bool> CanDeleteCurve(Curve curve);

        /// <summary>
        /// Method to get all curves
        /// </summary>
        /// <param name="type">the type of curve to get</param>
        /// <returns>an enumerable of curves if the operation was succesful, null otherwise</returns>
        Task<IList<Curve>> GetCurves(CurveType type);
    }
}
