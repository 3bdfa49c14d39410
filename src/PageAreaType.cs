/// <summary>
/// What a page area opens when clicked: a game or an image.
/// </summary>
public enum PageAreaType
{
    GAME,
    IMAGE
}

/// <summary>
/// The half of the two-page spread an area lies on.
/// </summary>
public enum PageSide
{
    LEFT,
    RIGHT
}
