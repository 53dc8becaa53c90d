// The engine's part for a player at a terminal: it loads build index 0, runs frames at a fixed frame
// time, turns typed commands into the clicks that the scenes' buttons send, and prints the screen as text.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Host
{
    /// <summary>The game time run after each command, so that a tap's reaction and refill settle.</summary>
    private const float SettleSeconds = 2;

    /// <summary>
    /// Reads the screen width from the value after -screen-width, so "-screen-width 640" boots at
    /// 640; when the flag is absent or is the last argument, 1024 is used. It prints the first
    /// screen, then runs one command per input line until input ends or a line trims to quit.
    /// </summary>
    public static void Main(string[] args) {
        int at = Array.IndexOf(args, "-screen-width");
        Boot(at >= 0 && at + 1 < args.Length ? int.Parse(args[at + 1]) : 1024);
        Console.WriteLine(Show());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
            Console.WriteLine(Execute(line));
        }
    }

    /// <summary>
    /// Reset comes first so a second Boot, as from a test, starts from an empty world. The width is
    /// set before the load so the scenes' scripts see it. LoadLevel only marks index 0 as pending,
    /// and the scene is laid out at the end of the first frame of RunSeconds, which at the default
    /// 1/60 s runs 120 frames.
    /// </summary>
    public static void Boot(int screenWidth) {
        EngineHost.Reset();
        Scenes.Register();
        Screen.width = screenWidth;
        Application.LoadLevel(0);
        EngineHost.RunSeconds(SettleSeconds);
    }

    /// <summary>Sends the command's click and returns the screen after it, or says why the command does not fit.</summary>
    public static string Execute(string line) {
        // A blank line leaves no words, so command is empty and falls through to the help text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        // Find sees only objects active in the hierarchy, so the when guards below allow menu
        // commands only on a screen with a MainMenu and board commands only on one with a Game.
        MainMenu menu = Find<MainMenu>();
        Game game = Find<Game>();
        float seconds = 0;
        switch (command) {
            case "rush" when menu != null:
                menu.SetToTimedMode();
                break;
            case "zen" when menu != null:
                menu.SetToRelaxedMode();
                break;
            case "colorblind" when menu != null:
                // The toggle is flipped first, as a click would do, and only then is its handler
                // called.
                menu.colorblindToggle.value = !menu.colorblindToggle.value;
                menu.ColorBlindToggle();
                break;
            case "tap" when game != null:
                // The tile is matched by the text of its ID, so tap 12 takes the tile whose ID is
                // 12. A missing number, extra words or an ID not on the board all give null.
                ColorTile tile = Board().FirstOrDefault(t => words.Length == 2 && t.ID.ToString() == words[1]);
                if (tile == null) {
                    return "'tap N' needs the ID N of a tile on the board.";
                }
                tile.StartChainReaction();
                break;
            case "again" when game != null:
                game.NewGame();
                break;
            case "menu" when game != null:
                game.MainMenu();
                break;
            // A negative or unreadable number fails the guard. Because wait is not listed below,
            // it then ends in the help text; on success, seconds holds the extra time.
            case "wait" when words.Length == 2 && float.TryParse(words[1], out seconds) && seconds >= 0:
                break;
            // Known commands whose screen guard failed land here.
            case "rush": case "zen": case "colorblind": case "tap": case "again": case "menu":
                return "'" + command + "' does not fit this screen (" + Application.loadedLevelName + ").";
            default:
                return "Commands: rush, zen, colorblind, tap N, again, menu, wait S, quit.";
        }
        // Every accepted command runs its extra seconds plus the settle time, so wait 3 runs 5 s,
        // which is 300 frames at 1/60 s.
        EngineHost.RunSeconds(seconds + SettleSeconds);
        return Show();
    }

    public static string Show() {
        StringBuilder screen = new StringBuilder("== " + Application.loadedLevelName + " ==\n");
        // Only enabled labels are listed, and an alpha below 1 is printed so fades can be
        // followed.
        foreach (UILabel label in FindAll<UILabel>().Where(l => l.enabled)) {
            screen.Append(label.name + ": " + label.text + (label.color.a < 1 ? " (alpha " + label.color.a.ToString("0.00") + ")" : "") + "\n");
        }
        foreach (UIToggle toggle in FindAll<UIToggle>()) {
            screen.Append(toggle.name + ": " + (toggle.value ? "on" : "off") + "\n");
        }
        ColorTile[] board = Board();
        // The board prints as 7 rows of 9 columns with ID = column * 7 + row, top row first, so ID
        // 15 sits in column 2, row 1, the second line from the bottom. A slot with no tile shows
        // -, and the grid is left out when no tile exists.
        for (int row = 6; row >= 0 && board.Length > 0; row--) {
            for (int column = 0; column < 9; column++) {
                ColorTile tile = board.FirstOrDefault(t => t.ID == column * 7 + row);
                // Each cell is padded to 16 characters so the columns line up.
                screen.Append((column * 7 + row + ":" + (tile == null ? "-" : tile.tileImage.spriteName)).PadRight(16));
            }
            screen.Append('\n');
        }
        foreach (Camera camera in FindAll<Camera>()) {
            screen.Append(camera.name + " orthographicSize: " + camera.orthographicSize + "\n");
        }
        foreach (AudioSource source in FindAll<AudioSource>()) {
            screen.Append(source.name + " audio: " + (source.clip == null ? "no clip" : source.clip.name)
                          + (source.isPlaying ? ", playing" : ", stopped") + ", volume " + source.volume.ToString("0.00") + "\n");
        }
        return screen.ToString();
    }

    /// <summary>The tiles on the board, by ID.</summary>
    public static ColorTile[] Board() => FindAll<ColorTile>().OrderBy(t => t.ID).ToArray();

    /// <summary>
    /// Gives null when no active object carries a T.
    /// </summary>
    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType(typeof(T)) as T;

    public static T[] FindAll<T>() => UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
}
