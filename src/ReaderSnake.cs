/*
 * Orders plate positions along a reader movement pattern. The points are turned into a boolean
 * grid, the reader's MovementType is mapped to the matching platform Snake movement, and
 * Platform.Common.Snake produces the ordered sequence.
 */
using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Common;

namespace Brimerel.MIP.Reader.Domain
{
  public static class ReaderSnake
  {
    /// <summary>
    /// Both overloads end in the same Snake call; this one only builds the grid from the points
    /// first.
    /// </summary>
    public static IEnumerable<Point2D> OrderByMovement(MovementType movement, IEnumerable<Point2D> source)
    {
      var mask = BoolArrayToHexMaskConverter.PointSequenceToBoolArray(source);
      return OrderByMovement(movement, mask);
    }

    public static IEnumerable<Point2D> OrderByMovement(MovementType movement, bool[,] array)
    {
      var snakeMovement = ToSnakeMovement(movement);
      return Platform.Common.Snake.OrderByMovement(snakeMovement, array, 0);
    }

    /// <summary>
    /// Left-right maps to the first direction and right-left to the second. Patterns that start
    /// top-down or down-top map to the Vertical variants, and Alternating stays Alternating; for
    /// example, RightLeftAlternatingTopDown gives AlternatingSecondDirection.
    /// </summary>
    private static Platform.Common.Snake.Movement ToSnakeMovement(MovementType type)
    {
      switch (type)
      {
        case MovementType.LeftRightTopDown:
          {
            return Platform.Common.Snake.Movement.SimpleFirstDirection;
          }
        case MovementType.LeftRightAlternatingTopDown:
          {
            return Platform.Common.Snake.Movement.AlternatingFirstDirection;
          }
        case MovementType.RightLeftTopDown:
          {
            return Platform.Common.Snake.Movement.SimpleSecondDirection;
          }
        case MovementType.RightLeftAlternatingTopDown:
          {
            return Platform.Common.Snake.Movement.AlternatingSecondDirection;
          }
        case MovementType.TopDownLeftRight:
          {
            return Platform.Common.Snake.Movement.SimpleFirstDirectionVertical;
          }
        case MovementType.TopDownAlternatingLeftRight:
          {
            return Platform.Common.Snake.Movement.AlternatingFirstDirectionVertical;
          }
        case MovementType.DownTopLeftRight:
          {
            return Platform.Common.Snake.Movement.SimpleSecondDirectionVertical;
          }
        case MovementType.DownTopAlternatingLeftRight:
          {
            return Platform.Common.Snake.Movement.AlternatingSecondDirectionVertical;
          }
        // Any MovementType value not listed, including an undefined value cast to the enum, throws
        // instead of falling back to a default order.
        default:
          {
            throw new ArgumentOutOfRangeException("Unknown movement");
          }
      }
    }
  }
}
