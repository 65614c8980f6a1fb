/// <summary>
/// Nine positions of a 3-by-3 grid, listed row by row from the top.
/// </summary>
public enum eAnchorPivotPosition
{
    TopLeft,
    TopCenter,
    TopRight,

    MiddleLeft,
    MiddleCenter,
    MiddleRight,

    BottomLeft,
    BottomCenter,
    BottomRight,
}
