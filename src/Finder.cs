/*
 * Solves a sliding puzzle by treating Table values as move counts to reach Solution; the static
 * constructor fills Table before any member runs. CountMoves searches level by level between two
 * nodes, GetPath descends greedily through Table to Solution, GetPathTo replays that path starting
 * from Solution, and GetMix draws a random state at a chosen Table distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class Finder
{
    public static Dictionary<long, byte> Table = new Dictionary<long, byte>();
    public static readonly Node Solution = new Node(new byte[] { 1, 2, 3, 4, 5, 6, 0, 7 }, null, Node.NodeMoveType.None, true);

    static Finder()
    {
        FinderTable.FillTable();
    }

    public static int CountMoves(Node from, Node to)
    {
        var level = new List<Node> { from };

        var visited = new HashSet<long>();
        var moves = 0;
        visited.Add(from.Hash);

        while (level.Count > 0)
        {
            var next = new List<Node>();
            foreach (var n in level)
            {
                // The check runs when a node is taken from its level, so moves equals that level's
                // depth; from equal to to returns 0.
                if (n.Hash == to.Hash)
                    return moves;
                next.AddRange(n.Move().Where(nn =>
                {
                    // Marking nodes when they are found keeps each one in only one level.
                    if (visited.Contains(nn.Hash))
                        return false;
                    visited.Add(nn.Hash);
                    return true;
                }));
            }
            level = next;
            moves++;
        }

        return -1;
    }

    public static IEnumerable<Node> GetPath(Node from, bool returnSelf = false)
    {
        if (returnSelf)
            yield return from;
        if (from.Hash != Solution.Hash)
        {
            var minLevel = Table[from.Hash];

            // First throws if no neighbour has a smaller Table value.
            var subs = from.Move().Where(n => Table[n.Hash] < minLevel).OrderBy(n => Table[n.Hash]);

            var next = GetPath(subs.First(), true);

            foreach (var n in next)
                yield return n;
        }
    }

    public static IEnumerable<Node> GetPathTo(Node target)
    {
        var tree = Solution;

        foreach (var n in GetPath(target).Reverse())
        {
            tree = tree.Move(n.MoveType);
            yield return tree;
        }
    }

    public static Node GetMix(byte movesCount)
    {
        var random = new Random();
        // The nullable key lets FirstOrDefault return null when no entry has that count.
        var node = Table.Where(kvp => kvp.Value == movesCount).OrderBy(kvp => random.Next(0, short.MaxValue)).Select(kvp => (long?)kvp.Key).FirstOrDefault();
        return node.HasValue ? (Node)node.Value : null;
    }
}
