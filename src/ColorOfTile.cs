/// <summary>
/// A marble's colour; the values index the reaction tables in Game. A black prism carries 0.
/// </summary>
public enum ColorOfTile {
    Red = 1,
    Orange = 2,
    Yellow = 3,
    Green = 4,
    Blue = 5,
    Purple = 6,
    Rainbow = 7
}
