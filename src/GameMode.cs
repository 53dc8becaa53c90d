/// <summary>
/// The two ways to play: Relaxed (Zen, a budget of turns) and Timed (Rush, against the clock).
/// </summary>
public enum GameMode {
    Relaxed,
    Timed
}
