/*
 * Checks the move-count table, the path routines and the single moves against one another, then
 * checks that level results and settings survive a save and load through PlayerPrefs, and that
 * times are formatted as minutes and seconds.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SolverTests
{
    [Fact]
    public void TableHoldsEveryReachablePositionWithItsFewestMoves()
    {
        Assert.Equal(0, Finder.Table[Finder.Solution.Hash]);
        Assert.Equal(2, Finder.Table[new Node(new byte[] { 0, 2, 1, 4, 5, 6, 3, 7 }).Hash]);
        Assert.Contains(Finder.Table.Values, moves => moves == 18);
        // Only every 997th entry is checked, which keeps the test short.
        foreach (var entry in Finder.Table.Where((entry, i) => i % 997 == 0))
        {
            var moves = new Node(entry.Key).Move().Select(n => (int)Finder.Table[n.Hash]).ToList();
            // A position k moves away must have a neighbour k − 1 away; for the solution both
            // sides are −1, so it passes without needing a neighbour.
            Assert.Equal(entry.Value - 1, entry.Value == 0 ? -1 : moves.Min());
            // Every neighbour must be exactly one move nearer or farther, so no single move leaves
            // the count unchanged.
            Assert.All(moves, m => Assert.True(Math.Abs(m - entry.Value) == 1));
        }
    }

    [Fact]
    public void SolverCallsFindTheWayBetweenAMixAndTheSolution()
    {
        for (byte count = 2; count <= 18; count += 4)
        {
            var mix = Finder.GetMix(count);
            Assert.Equal(count, Finder.Table[mix.Hash]);
            Assert.Equal(count, Finder.CountMoves(mix, Finder.Solution));

            var path = Finder.GetPath(mix).ToList();
            Assert.Equal(count, path.Count);
            Assert.Equal(Finder.Solution.Hash, path.Last().Hash);
            var node = mix;
            // Replaying each step's MoveType from the mix must give that step's hash, so the path
            // is a chain of real moves.
            foreach (var step in path)
            {
                node = node.Move(step.MoveType);
                Assert.Equal(step.Hash, node.Hash);
            }

            var back = Finder.GetPathTo(mix).ToList();
            Assert.Equal(count, back.Count);
            Assert.Equal(mix.Hash, back.Last().Hash);
        }
        // 40 is above every count the test expects in the table, and GetMix returns null for it.
        Assert.Null(Finder.GetMix(40));
        Assert.Equal(-1, Finder.CountMoves(Finder.Solution, new Node(new byte[] { 2, 1, 3, 4, 5, 6, 0, 7 })));
    }

    [Fact]
    public void NodeMovesSlideTheEmptyCellAlongEachAxis()
    {
        var moves = Finder.Solution.Move().ToList();
        Assert.Equal(new byte[] { 2, 4, 7 }, moves.Select(n => n.Position));
        Assert.Equal(new byte[] { 1, 2, 0, 4, 5, 6, 3, 7 }, moves[0].Bytes);
        // The empty cell (0) sat at index 6; the X move swaps it with index 2, so 3 lands at index
        // 6.
        Assert.Equal(6, moves[0].PreviousPosition);
        Assert.True(moves[2].Direction);
        Assert.False(moves[0].Direction);
        // Moving back along X restores the solution.
        Assert.Equal(Finder.Solution.Hash, moves[0].Move(Node.NodeMoveType.X).Hash);
        Assert.Equal(Finder.Solution.Bytes, new Node("1, 2, 3, 4, 5, 6, 0, 7").Bytes);
    }
}

public class UserDataTests
{
    [Fact]
    public void ResultsAreSavedAndLoadedBackAndTheNextLevelOpensOnlyAfterAResult()
    {
        PlayerPrefs.DeleteAll();
        UserData.Load();
        Assert.Equal(1, UserData.MaxLevelNumber);

        UserData.AddResult(1, 2, 150, 42);
        // With no scores given, level 2 still raises MaxLevelNumber to 2.
        UserData.AddResult(2);
        UserData.Save();
        UserData.Load();
        Assert.Equal("1,2,150,42", UserData.Results[0].ToString());
        Assert.Equal(2, UserData.MaxLevelNumber);

        UserData.AddResult(2, 3, 90, 10);
        UserData.Save();
        UserData.Load();
        Assert.Equal(3, UserData.MaxLevelNumber);
        Assert.Equal(0, UserData.Results[2].result);

        PlayerPrefs.SetString("Level5", "5,1,1,1");
        UserData.Load();
        // A saved level 5 result after a gap does not raise MaxLevelNumber.
        Assert.Equal(3, UserData.MaxLevelNumber);
    }

    [Fact]
    public void SettingsAreSavedAndReadBackWithTheChangeEvent()
    {
        PlayerPrefs.DeleteAll();
        UserData.LoadSettings();
        var changes = 0;
        EventHandler count = (sender, e) => changes++;
        UserData.SettingsChanged += count;

        UserData.IsSoundOn = false;
        UserData.LanguageId = 1;
        UserData.Orientation = ScreenOrientation.Landscape;
        UserData.SaveSettings();
        // Three property sets and a save raise the event once.
        Assert.Equal(1, changes);
        Assert.Equal(3, PlayerPrefs.GetInt("Orientation"));

        UserData.LoadSettings();
        Assert.Equal(1, changes);

        PlayerPrefs.DeleteAll();
        UserData.LoadSettings();
        UserData.SettingsChanged -= count;
        // Reloading unchanged values raised nothing; falling back to defaults raises it once more.
        Assert.Equal(2, changes);
        Assert.True(UserData.IsSoundOn);
        Assert.Equal(0, UserData.LanguageId);
        Assert.Equal(ScreenOrientation.Portrait, UserData.Orientation);
    }

    [Fact]
    public void TimeIsShownInWholeMinutesAndSeconds()
    {
        Assert.Equal("00 : 07", TimeSpan.FromSeconds(7).ToTimeString());
        Assert.Equal("02 : 05", TimeSpan.FromSeconds(125).ToTimeString());
        // Minutes are not folded into hours: 3700 s is 61 min 40 s.
        Assert.Equal("61 : 40", TimeSpan.FromSeconds(3700).ToTimeString());
    }
}
