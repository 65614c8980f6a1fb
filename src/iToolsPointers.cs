/// <summary>
/// Enumerations for the four screen corners and for kinds of on-screen element.
/// </summary>
public enum eScreenOrigin
{
    TopLeft,
    DownLeft,
    TopRight,
    DownRight
}

public enum eScreenElementType
{
    TextZoneOrButton,
    Shape
}
