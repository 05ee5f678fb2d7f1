using System.Collections.Generic;
using System.Linq;

public static class FinderTable
{
    /// <summary>
    /// Fills Finder.Table with every position reachable from Finder.Solution and the fewest moves
    /// it takes, walking breadth first over Node.Move().
    /// </summary>
    public static void FillTable()
    {
        Finder.Table.Clear();
        Finder.Table[Finder.Solution.Hash] = 0;
        var level = new List<Node> { Finder.Solution };
        for (byte moves = 1; level.Count > 0; moves++)
        {
            var next = new List<Node>();
            foreach (var node in level.SelectMany(n => n.Move()).Where(n => !Finder.Table.ContainsKey(n.Hash)))
            {
                Finder.Table[node.Hash] = moves;
                next.Add(node);
            }
            level = next;
        }
    }
}
