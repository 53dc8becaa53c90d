using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the tests do as the player: boot the example, lay out a known board, tap.</summary>
public static class Play
{
    /// <summary>Red and green side by side: a tapped tile reacts alone and recolours nothing.</summary>
    public static readonly string[] Checker = Enumerable.Range(0, 7).Select(row => row % 2 == 0 ? "RGRGRGRGR" : "GRGRGRGRG").ToArray();

    public static void Boot(int screenWidth = 1024) {
        GameManager.colorblindMode = false;
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
        Host.Boot(screenWidth);
    }

    public static Game Round(string mode) {
        Boot();
        Host.Execute(mode);
        return Host.Find<Game>();
    }

    /// <summary>
    /// Lays out the board from seven rows of nine, top row first: R O Y G B P W for the colours,
    /// * a white prism, # a black prism.
    /// </summary>
    public static ColorTile[] SetBoard(params string[] rows) {
        ColorTile[] tiles = Host.Board();
        foreach (ColorTile tile in tiles) {
            char c = rows[6 - tile.ID % 7][tile.ID / 7];
            tile.tilePower = c == '*' ? TilePower.WhitePrism : c == '#' ? TilePower.BlackPrism : TilePower.None;
            tile.SetColor(c == '*' ? 7 : c == '#' ? 0 : ".ROYGBPW".IndexOf(c));
        }
        typeof(Game).GetField("colorInts", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(Host.Find<Game>(), tiles.Select(t => (int)t.tileColor).ToArray());
        return tiles;
    }

    /// <summary>Rows of one colour with the given tiles (by ID) painted over it.</summary>
    public static string[] Paint(char background, params (int id, char c)[] cells) {
        char[][] rows = Enumerable.Range(0, 7).Select(_ => new string(background, 9).ToCharArray()).ToArray();
        foreach ((int id, char c) in cells) {
            rows[6 - id % 7][id / 7] = c;
        }
        return rows.Select(row => new string(row)).ToArray();
    }

    /// <summary>A move that takes one tile alone.</summary>
    public static void TapSingle() {
        SetBoard(Checker);
        Host.Execute("tap 0");
    }

    /// <summary>The combo source (0) or the prism source (1) of the sound effects player.</summary>
    public static AudioSource Sound(Game game, int source) {
        return Host.FindAll<AudioSource>().Where(s => s.gameObject == game.sfxPlayer.gameObject).ElementAt(source);
    }

    /// <summary>What the engine logs while the action runs.</summary>
    public static string Log(Action<StringWriter> action) {
        StringWriter log = new StringWriter();
        TextWriter standardError = Console.Error;
        Console.SetError(log);
        try {
            action(log);
        }
        finally {
            Console.SetError(standardError);
        }
        return log.ToString();
    }
}
