namespace Brimerel.MIP.Reader.Domain
{
    /// <summary>
    /// The order in which the instrument moves along the wells of the plate.
    /// </summary>
    public enum MovementType
    {
        /// <summary>
        /// NotSupported is 0, so an unset value never silently selects a real movement order.
        /// </summary>
        NotSupported = 0,
        LeftRightTopDown, //Left to right, then from the top to bottom
        RightLeftTopDown,
        LeftRightAlternatingTopDown, //like left to right, but alternating left to right for each row (used to speed up)
        RightLeftAlternatingTopDown,
        TopDownLeftRight,
        DownTopLeftRight,
        TopDownAlternatingLeftRight,
        DownTopAlternatingLeftRight
    }
}
