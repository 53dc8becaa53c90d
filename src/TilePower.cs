/// <summary>
/// A prism on a tile: white ones appear in Timed mode, black ones in Relaxed mode.
/// </summary>
public enum TilePower {
    None,
    WhitePrism,
    BlackPrism
}
