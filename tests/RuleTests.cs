/*
 * Checks single rules of a round on boards laid out with Play.SetBoard and Play.Paint. Each test
 * taps a chosen tile, or starts a chain directly, and reads colours, labels, records and the prism
 * sound. Tile IDs run up each column, so ID % 7 is the row and ID / 7 is the column.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules of a round that the jobs in JobTests rest on, played on laid-out boards.</summary>
public class RuleTests
{
    [Theory]
    [InlineData('R', "OYBP", "YOPB")]
    [InlineData('Y', "ROGB", "ORBG")]
    [InlineData('B', "RYGP", "PGYR")]
    public void ReactionTables_RecolourTheNeighboursOfEachPrimaryColour(char colour, string before, string after) {
        Play.Round("zen");
        // Tile 31 is the centre of the board, at column 4, row 3. Its neighbours are 30 below, 32
        // above, 24 to the left and 38 to the right.
        int[] around = { 30, 32, 24, 38 };
        ColorTile[] tiles = Play.SetBoard(Play.Paint('G', (31, colour), (30, before[0]), (32, before[1]), (24, before[2]), (38, before[3])));
        tiles[31].StartChainReaction();
        // Colours map to letters by their index in ".ROYGBPW". For example, red turns neighbours
        // O, Y, B, P into Y, O, P, B.
        Assert.Equal(after, new string(around.Select(id => ".ROYGBPW"[(int)tiles[id].tileColor]).ToArray()));
    }

    [Fact]
    public void RushTimeBonus_CostsForSmallCombosPaysForLargerOnesAndCapsAtForty() {
        Game game = Play.Round("rush");
        Play.TapSingle();
        // A single tile costs two seconds and shows in red. The alpha is forced to 1 before
        // comparing, because the fading label may change it.
        Assert.Equal("-2", game.timeBonus.text);
        Assert.Equal(Color.red, game.timeBonus.color with { a = 1 });
        // Five reds in a row earn +3 in green.
        Play.SetBoard(Play.Paint('G', (0, 'R'), (1, 'R'), (2, 'R'), (3, 'R'), (4, 'R')));
        Host.Execute("tap 0");
        Assert.Equal("+3", game.timeBonus.text);
        Assert.Equal(Color.green, game.timeBonus.color with { a = 1 });
        // An all-red board pushes the clock to the forty-second cap. A moment later the clock is
        // expected between 36 and 39.
        Play.SetBoard(Play.Paint('R'));
        Host.Execute("tap 0");
        Assert.InRange(int.Parse(game.secondsLeft.text), 36, 39);
    }

    [Fact]
    public void ZenTurnBonus_FollowsTheTableAndAPrismBreakGainsAtLeastOne() {
        Game game = Play.Round("zen");
        Play.TapSingle();
        // One single tile spends the turn and takes -1, so 20 becomes 18.
        Assert.Equal(new[] { "-1", "18" }, new[] { game.timeBonus.text, game.secondsLeft.text });
        Play.SetBoard(Play.Paint('G', (0, 'R'), (1, 'R'), (2, 'R'), (3, 'R')));
        Host.Execute("tap 0");
        // Four reds earn +1, which pays back the turn and leaves 18.
        Assert.Equal(new[] { "+1", "18" }, new[] { game.timeBonus.text, game.secondsLeft.text });
        // A black prism tapped alone still gains +1.
        Play.SetBoard(Play.Paint('G', (31, '#')));
        Host.Execute("tap 31");
        Assert.Equal(new[] { "+1", "18" }, new[] { game.timeBonus.text, game.secondsLeft.text });
    }

    [Fact]
    public void Score_FollowsTheTableTo23ThenAHundredAPieceAbove18() {
        Game game = Play.Round("zen");
        (int, char)[] block = Enumerable.Range(0, 24).Select(i => (i / 3 * 7 + i % 3, 'R')).ToArray();
        Play.SetBoard(Play.Paint('G', block.Take(23).ToArray()));
        Host.Execute("tap 0");
        // Twenty-three tiles score 500, which matches a hundred for each of the five above 18.
        // With 24 tiles the next tap adds 600, for a total of 1100.
        Assert.Equal("500", game.scoreLabel.text);
        Play.SetBoard(Play.Paint('G', block));
        Host.Execute("tap 0");
        Assert.Equal("1100", game.scoreLabel.text);
    }

    [Fact]
    public void RushPrism_ReachedByAChainClearsItsRowAndColumn() {
        Game game = Play.Round("rush");
        // Green tile 24 sits beside white prism 31 in row 3. Tapping it reaches the prism, which
        // clears row 3's nine tiles and column 4's seven: 15 tiles, scoring 150.
        ColorTile[] before = Play.SetBoard(Play.Paint('R', (24, 'G'), (31, '*')));
        Host.Execute("tap 24");
        Assert.Equal(15, game.totalMarblesDestroyed);
        Assert.Equal("150", game.scoreLabel.text);
        Assert.Equal("PrismExplosion", Play.Sound(game, 1).clip.name);
        ColorTile[] after = Host.Board();
        for (int column = 0; column < 9; column++) {
            for (int row = 0; row < 6; row++) {
                // Outside column 4 only row 3 is cleared, so after the refill row r holds the old
                // tile from r, or r + 1 from row 3 up. For example, column 0, row 3 now holds old
                // tile 4.
                ColorTile survivor = before[column * 7 + row + (row >= 3 ? 1 : 0)];
                Assert.Equal(column != 4, after[column * 7 + row] == survivor);
            }
        }
    }

    [Fact]
    public void ZenBlackPrism_TappedShiftsOnlyTheSecondaryColours() {
        Game game = Play.Round("zen");
        // Every row is O G P O G P R Y B, except that the middle row holds the black prism in
        // column 4.
        ColorTile[] tiles = Play.SetBoard(Enumerable.Range(0, 7).Select(i => i == 3 ? "OGPO#PRYB" : "OGPOGPRYB").ToArray());
        Host.Execute("tap 31");
        Assert.Equal("PrismShift", Play.Sound(game, 1).clip.name);
        // Orange must become red or yellow, green yellow or blue, and purple blue or red. Red,
        // yellow and blue stay as they are. Column 4 is skipped.
        string[] shifted = { "RY", "YB", "BR", "RY", "", "BR", "R", "Y", "B" };
        for (int column = 0; column < 9; column++) {
            for (int row = 0; row < 7 && column != 4; row++) {
                Assert.Contains(".ROYGBPW"[(int)tiles[column * 7 + row].tileColor], shifted[column]);
            }
        }
    }

    [Fact]
    public void ZenBlackPrism_ReachedByAChainClearsEveryTileOfTheChainsColour() {
        Game game = Play.Round("zen");
        // The chain from red tile 24 reaches black prism 31 and clears every red, including 0, 40
        // and 62. That is five tiles counting the prism.
        ColorTile[] before = Play.SetBoard(Play.Paint('G', (24, 'R'), (31, '#'), (0, 'R'), (40, 'R'), (62, 'R')));
        Host.Execute("tap 24");
        Assert.Equal(5, game.totalMarblesDestroyed);
        Assert.Equal("PrismExplosion", Play.Sound(game, 1).clip.name);
        Assert.All(new[] { 0, 40, 62 }, id => Assert.True(before[id] == null));
        Assert.Equal(63, Host.Board().Length);
    }

    [Fact]
    public void Records_OnlyAStrictlyHigherValueIsANewRecordAndNoPrismsIsNotHighlighted() {
        Game game = Play.Round("zen");
        // The stored records are 5, 3 and 10. Ten single moves give score 10, a strictly higher
        // and so new record, combo 1 below 3, and turns 10, equal and so not new. No prisms are
        // earned, and that zero is not highlighted.
        PlayerPrefs.SetInt("TotalScoreRelaxed", 5);
        PlayerPrefs.SetInt("LargestComboRelaxed", 3);
        PlayerPrefs.SetInt("TotalTurnsRelaxed", 10);
        for (int turn = 0; turn < 10; turn++) {
            Play.TapSingle();
        }
        EndScreen end = game.endScreen;
        Assert.True(end.newHighScore.enabled);
        Assert.Equal(new[] { "10", "3", "10", "0", "10" }, new[] { end.scoreAllTime, end.comboAllTime, end.secondsAllTime, end.prismAllTime, end.marbleAllTime }.Select(l => l.text));
        Assert.Equal(new[] { true, false, false, false, true }, new[] { end.scoreThis, end.comboThis, end.secondsThis, end.prismThis, end.marbleThis }.Select(l => l.color.Equals(Color.yellow)));
        Assert.Equal(new[] { 10, 3, 10, 0, 10 }, new[] { "TotalScore", "LargestCombo", "TotalTurns", "TotalPrisms", "TotalMarbles" }.Select(k => PlayerPrefs.GetInt(k + "Relaxed")));
        Assert.Equal("You did that on purpose!", end.victoryLabel.text);
    }
}
