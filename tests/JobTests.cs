/*
 * Plays the game's jobs end to end through the Host, Play and EngineHost helpers. Each test boots
 * the example, sends text commands such as "rush", "zen", "tap N", "wait N", "again" and "menu",
 * then reads the scene's labels, tiles, cameras and audio sources. Booting through Play.Boot
 * clears PlayerPrefs and colour-blind mode and seeds Random with 7, so boards and records start
 * the same every run. The tests share static engine state, which is why Play's assembly attribute
 * turns off parallel test runs. The two ConfigLoader tests call EngineHost.Reset instead of
 * booting and pump frames while they wait for the download.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using HHConfig;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of the game, from boot to config, played through the example's scenes.</summary>
public class JobTests
{
    [Fact]
    public void Boot_SetupLoadsTheTitleScreen() {
        Play.Boot();
        Assert.Equal("Title Screen", Application.loadedLevelName);
        Assert.NotNull(Host.Find<MainMenu>());
    }

    [Fact]
    public void TitleScreen_FadesInTheTitleMusicAndSurvivesARound() {
        Play.Boot();
        MusicPlayer player = Host.Find<MusicPlayer>();
        // The title track must already be playing at full volume when Boot returns, so its fade-in
        // has to be over by then.
        Assert.Equal("Title", player.GetCurrentSource().clip.name);
        Assert.True(player.GetCurrentSource().isPlaying);
        Assert.Equal(1, player.GetCurrentSource().volume);
        // Going to a round and back to the menu must keep the colour-blind setting and must not
        // create a second GameManager or MusicPlayer.
        Host.Execute("colorblind");
        Host.Execute("zen");
        Host.Execute("menu");
        Assert.True(Host.Find<MainMenu>().colorblindToggle.value);
        Assert.Single(Host.FindAll<GameManager>());
        Assert.Same(player, Assert.Single(Host.FindAll<MusicPlayer>()));
        Assert.Equal("Title", player.GetCurrentSource().clip.name);
    }

    [Theory]
    [InlineData("rush", GameMode.Timed, "Rush", "SECONDS LEFT")]
    [InlineData("zen", GameMode.Relaxed, "Zen", "TURNS LEFT")]
    public void StartRound_SetsTheModeLoadsTheGameAndPlaysTheStingThenTheModeTrack(string command, GameMode mode, string track, string title) {
        Play.Boot();
        Host.Execute(command);
        // The wait gives the start sting time to hand over to the mode's own track before the
        // current source is read.
        Host.Execute("wait 1");
        Assert.Equal(mode, GameManager.gameMode);
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal(track, Host.Find<MusicPlayer>().GetCurrentSource().clip.name);
        // Ordering by n != "Start" puts the sting first, because false sorts before true. Sources
        // holding Rush and Start are found in either order but always compare as Start, Rush.
        Assert.Equal(new[] { "Start", track }, Host.FindAll<AudioSource>().Where(s => s.name == "Music Player").Select(s => s.clip.name).OrderBy(n => n != "Start"));
        Assert.Equal(title, Host.Find<Game>().secondsLeftTitle.text);
    }

    [Fact]
    public void ColorBlindToggle_GivesTheNextBoardBlockSprites() {
        Play.Boot();
        Host.Execute("colorblind");
        Assert.True(GameManager.colorblindMode);
        Host.Execute("rush");
        Assert.All(Host.Board(), tile => Assert.StartsWith("Block_", tile.tileImage.spriteName));
    }

    [Theory]
    [InlineData(2048, 0.5f)]
    [InlineData(1024, 1f)]
    public void RetinaDisplay_HalvesTheUICameraOnlyOnWideScreens(int width, float size) {
        Play.Boot(width);
        // A width of 2048 halves the UI camera to 0.5 and 1024 keeps it at 1. After entering a
        // round only one camera may remain, and it keeps that size.
        Assert.Equal(size, Host.Find<Camera>().orthographicSize);
        Host.Execute("zen");
        Assert.Equal(size, Assert.Single(Host.FindAll<Camera>()).orthographicSize);
    }

    [Fact]
    public void Board_DropsSixtyThreeOddColouredTilesIntoTheGrid() {
        Game game = Play.Round("rush");
        ColorTile[] tiles = Host.Board();
        // The IDs run from 0 to 62 in board order: nine columns of seven tiles.
        Assert.Equal(Enumerable.Range(0, 63), tiles.Select(t => t.ID));
        foreach (ColorTile tile in tiles) {
            Assert.Contains(tile.tileColor, new[] { ColorOfTile.Red, ColorOfTile.Yellow, ColorOfTile.Blue });
            // Tiles are 68 units apart, with ID / 7 as the column and ID % 7 as the row, so ID 10
            // is expected at (68, 204).
            Assert.Equal(new Vector3(tile.ID / 7 * 68, tile.ID % 7 * 68), tile.transform.localPosition);
        }
        Assert.Equal("0", game.scoreLabel.text);
        Assert.Equal("20", game.secondsLeft.text);
    }

    [Fact]
    public void Tap_SpreadsTheChainMixesNeighboursScoresAndRefills() {
        Game game = Play.Round("rush");
        // Tiles 0, 1 and 3 are red with white tile 2 between them. The asserted score of 4 counts
        // all four, white included. Yellow tile 4 becomes orange and falls to row 0 below two
        // greens. Blue tile 9, beside tile 2, becomes purple.
        Play.SetBoard(Play.Paint('G', (0, 'R'), (1, 'R'), (2, 'W'), (3, 'R'), (4, 'Y'), (9, 'B')));
        Host.Execute("tap 0");
        Assert.Equal("4", game.scoreLabel.text);
        Assert.Equal(4, game.totalMarblesDestroyed);
        Assert.Equal("4 COMBO", game.comboTextDisplay.label.text);
        Assert.Equal("Combo4", Play.Sound(game, 0).clip.name);
        ColorTile[] after = Host.Board();
        Assert.Equal(Enumerable.Range(0, 63), after.Select(t => t.ID));
        Assert.Equal(new[] { ColorOfTile.Orange, ColorOfTile.Green, ColorOfTile.Green }, after.Take(3).Select(t => t.tileColor));
        Assert.Equal(ColorOfTile.Purple, after[9].tileColor);
    }

    [Fact]
    public void RushClock_WaitsForTheFirstMoveThenRunsOutToTheEndScreen() {
        Game game = Play.Round("rush");
        // Five seconds pass before any tap and the clock must still read 20, so only the first
        // move starts it. Forty more seconds run it out, shown with one decimal as 0.0.
        Host.Execute("wait 5");
        Assert.Equal("20", game.secondsLeft.text);
        Host.Execute("tap 0");
        Host.Execute("wait 40");
        Assert.Equal("0.0", game.secondsLeft.text);
        Assert.True(game.endScreen.gameObject.activeSelf);
        // Once the end screen shows, a further tap must leave the score unchanged.
        string score = game.scoreLabel.text;
        Host.Execute("tap 0");
        Assert.Equal(score, game.scoreLabel.text);
    }

    [Fact]
    public void ZenTurns_EachMoveSpendsOneAndGainsTheBonusUntilTheEndScreen() {
        Game game = Play.Round("zen");
        Assert.Equal("20", game.secondsLeft.text);
        // Each single-tile move spends the turn and takes a bonus of -1, so 20 drops to 18. Ten
        // such moves bring it to 0, which ends the round.
        Play.TapSingle();
        Assert.Equal("18", game.secondsLeft.text);
        for (int turn = 2; turn <= 10; turn++) {
            Play.TapSingle();
        }
        Assert.Equal("0", game.secondsLeft.text);
        Assert.Equal(10, game.totalTurns);
        Assert.True(game.endScreen.gameObject.activeSelf);
    }

    [Fact]
    public void PrismMeter_FillsWithCombosAndEarnsAPrismThatBreaks() {
        Game game = Play.Round("rush");
        // On an all-red board one chain destroys all 63 tiles, enough to fill the first meter and
        // part of the second.
        Play.SetBoard(Play.Paint('R'));
        Host.Execute("tap 0");
        Assert.Equal(1, game.totalPrisms);
        Assert.Equal(1, game.prismBreakSlider1.value);
        Assert.InRange(game.prismBreakSlider2.value, 0.01f, 0.99f);
        ColorTile prism = Assert.Single(Host.Board(), t => t.tilePower == TilePower.WhitePrism);
        Assert.Equal("WhitePrism", prism.tileImage.spriteName);
        Host.Execute("tap " + prism.ID);
        Assert.Equal("PrismExplosion", Play.Sound(game, 1).clip.name);
        // Breaking the prism clears its row of nine and column of seven, 15 tiles with the shared
        // one counted once. These come on top of the first chain's 63.
        Assert.True(game.totalMarblesDestroyed >= 63 + 15);
    }

    [Fact]
    public void EndScreen_ShowsTheRoundBesideTheRecordsAndSendsTheEvents() {
        Game game = Play.Round("rush");
        // Play.Log swaps Console.Error, which the Debug stub writes to, so the events logged
        // during the round end up in this string.
        string log = Play.Log(_ => {
            Play.TapSingle();
            Host.Execute("wait 25");
        });
        EndScreen end = game.endScreen;
        // After one single-tile move, with records cleared by Boot, each value for this round
        // equals its all-time record and no prism was earned.
        Assert.Equal(new[] { "1", "1", "1", "1", "0", "0", "1", "1" },
            new[] { end.scoreThis, end.scoreAllTime, end.comboThis, end.comboAllTime, end.prismThis, end.prismAllTime, end.marbleThis, end.marbleAllTime }.Select(l => l.text));
        // The seconds label is the round's time cut to one decimal, so 25.37 shows as 25.3. The
        // comparison allows three decimal places.
        Assert.Equal(Math.Floor(game.totalSeconds * 10) / 10, double.Parse(end.secondsThis.text), 3);
        Assert.Equal(end.secondsThis.text, end.secondsAllTime.text);
        Assert.Equal("Rush mode", end.gameMode.text);
        Assert.Equal("Try Again!", end.victoryLabel.text);
        Assert.True(end.newHighScore.enabled);
        Assert.Equal(Color.yellow, end.scoreThis.color);
        Assert.Contains("GA design event TotalScore:Timed 1", log);
        Assert.Contains("GA design event TotalMarbles:Timed:1 1", log);

        // The second round's score of 1 is not higher than the stored 1, so the record stays and
        // no new high score is shown.
        Host.Execute("again");
        game = Host.Find<Game>();
        Play.TapSingle();
        Host.Execute("wait 25");
        Assert.Equal("1", game.endScreen.scoreAllTime.text);
        Assert.False(game.endScreen.newHighScore.enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("TotalScoreTimed"));
    }

    [Fact]
    public void AgainAndMenu_DealANewBoardInTheSameModeAndGoBackToTheTitle() {
        Game first = Play.Round("zen");
        Host.Execute("tap 0");
        Host.Execute("again");
        Game second = Host.Find<Game>();
        // The old Game must compare equal to null after the reload. The new one keeps Relaxed mode
        // and starts with a fresh board.
        Assert.True(first == null);
        Assert.Equal(GameMode.Relaxed, second.gameMode);
        Assert.Equal("0", second.scoreLabel.text);
        Assert.Equal(63, Host.Board().Length);
        Host.Execute("menu");
        Assert.Equal("Title Screen", Application.loadedLevelName);
        Assert.Equal("Title", Host.Find<MusicPlayer>().GetCurrentSource().clip.name);
        Assert.Single(Host.FindAll<GameManager>());
        Assert.Single(Host.FindAll<MusicPlayer>());
    }

    [Fact]
    public void MusicPlayer_CrossFadesLoopsPausesSetsVolumeAndGlidesTheLowPass() {
        Play.Boot();
        MusicPlayer player = Host.Find<MusicPlayer>();
        AudioSource title = player.GetCurrentSource();
        player.SwitchMusic(4);
        AudioSource zen = player.GetCurrentSource();
        // A quarter second into the cross-fade both sources are part way. By 0.75 seconds the new
        // track is at 1 and the old one at 0.
        EngineHost.RunSeconds(0.25f);
        Assert.InRange(zen.volume, 0.3f, 0.7f);
        Assert.InRange(title.volume, 0.3f, 0.7f);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(new[] { 1f, 0f }, new[] { zen.volume, title.volume });

        // Starting ten samples before the end, two frames pass the end of the clip. The source
        // must keep playing and wrap near the start, which shows the track loops.
        zen.timeSamples = zen.clip.samples - 10;
        EngineHost.RunFrames(2);
        Assert.True(zen.isPlaying);
        Assert.InRange(zen.timeSamples, 1, 1000);

        player.Pause();
        EngineHost.RunFrames(5);
        Assert.False(zen.isPlaying);
        player.Unpause();
        Assert.True(zen.isPlaying);

        // SetVolume applies masterVolume to the current source, and SetToDefault puts full volume
        // back.
        player.masterVolume = 0.5f;
        player.SetVolume();
        Assert.Equal(0.5f, zen.volume);
        player.SetToDefault();
        player.SetVolume();
        Assert.Equal(1, zen.volume);

        // The cutoff starts from 21700 on the next frame and glides to the requested 1000 within
        // two seconds.
        player.SetLowPass(1000);
        EngineHost.RunFrames(1);
        Assert.Equal(21700, player.lowPassFilter.cutoffFrequency);
        EngineHost.RunSeconds(2);
        Assert.Equal(1000, player.lowPassFilter.cutoffFrequency);
    }

    [Fact]
    public void ConfigLoader_ReadsTheLocalConfigThenTheServedRemoteConfig() {
        EngineHost.Reset();
        using HttpListener server = new HttpListener();
        server.Prefixes.Add("http://localhost:8787/");
        server.Start();
        Task serving = Task.Run(() => {
            HttpListenerContext context = server.GetContext();
            byte[] body = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "RemoteConfig.txt"));
            context.Response.StatusCode = context.Request.Url.AbsolutePath == "/RemoteConfig.txt" ? 200 : 404;
            context.Response.OutputStream.Write(body);
            context.Response.Close();
        });
        ConfigLoader loader = ConfigLoader.Instance;
        Assert.Equal("http://localhost:8787/RemoteConfig.txt", loader.LocalConfig.remoteConfigUrl);
        // Frames are pumped with 10 ms sleeps, about five seconds at most, until the served file
        // lands in RemoteConfig.
        for (int i = 0; i < 500 && loader.RemoteConfig == null; i++) {
            EngineHost.RunFrames(1);
            Thread.Sleep(10);
        }
        Assert.Equal("Welcome back to the board!", loader.RemoteConfig["welcomeMessage"]);
        // A key missing from the remote config reads as null.
        Assert.Null(loader.RemoteConfig["missing"]);
    }

    [Fact]
    public void ConfigLoader_LogsAFailedDownloadAndLeavesRemoteConfigUnset() {
        // No server is started, so the download fails. The loop runs until the error reaches the
        // captured log.
        EngineHost.Reset();
        ConfigLoader loader = null;
        string log = Play.Log(written => {
            loader = ConfigLoader.Instance;
            for (int i = 0; i < 500 && written.ToString().Length == 0; i++) {
                EngineHost.RunFrames(1);
                Thread.Sleep(10);
            }
        });
        Assert.StartsWith("Error: Unable to load remote config: ", log);
        Assert.Null(loader.RemoteConfig);
    }
}
