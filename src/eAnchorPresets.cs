/// <summary>
/// Nine fixed grid anchors plus stretch variants per row, per column and in both directions.
/// </summary>
public enum eAnchorPresets
{
    TopLeft,
    TopCenter,
    TopRight,

    TopStretch,

    MiddleLeft,
    MiddleCenter,
    MiddleRight,

    MiddleStretch,

    BottomLeft,
    BottomCenter,
    BottomRight,
    BottomStretch,

    StretchLeft,
    StretchCenter,
    StretchRight,

    StretchStretch
}
