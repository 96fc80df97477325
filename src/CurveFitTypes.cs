using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// The used fitting algorithm
    ///
    /// If you change something regarding this enum, make sure that you handle the changes in:
    /// <see cref="Utils.CurveHandling.GetCurveFitTypeText"/>, <see cref="SupState.Domain.CurveFittingManager.GetControlVisibility"/> and all parts using <see cref="CurveFittingManager.GetFittingHost"/> 
    /// </summary>
    public enum CurveFitTypes
    {
        /// <summary>
        /// Values are implicit from 0, so new fitting types go after CustomLogistic to keep
        /// existing numbers unchanged.
        /// </summary>
        LinearRegression,
        Quadratic,
        Cubic,
        Quartic,
        CubicSpline,
        PointToPoint,
        FourPL,
        FivePL,
        LogLogit,
        CustomLogistic,
    }
}
