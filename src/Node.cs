/*
 * Represents a state of eight byte cells packed into a long, where a zero byte marks the empty
 * slot. Neighbouring states come from sliding a cell into that slot. Index bits 4, 2 and 1 act as
 * X, Y and Z coordinates of a 2×2×2 grid, so Shifts gives, for each empty position, the index
 * offset to its neighbour along each axis. Each new node records the slot's new position, the axis
 * used and whether the offset was positive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
public class Node : IEnumerable<Node>
{
    public enum NodeMoveType : int { X, Y, Z, None = 255 }

    /// <summary>
    /// Example: with the empty slot at 5 (binary 101), the neighbours are 1 along X, 7 along Y and
    /// 4 along Z.
    /// </summary>
    public static IDictionary<int, int[]> Shifts = new Dictionary<int, int[]>
    {
        {0, new[] {4, 2, 1}},
        {1, new[] {4, 2, -1}},
        {2, new[] {4, -2, 1}},
        {3, new[] {4, -2, -1}},
        {4, new[] {-4, 2, 1}},
        {5, new[] {-4, 2, -1}},
        {6, new[] {-4, -2, 1}},
        {7, new[] {-4, -2, -1}}
    };

    public readonly long Hash;
    public readonly byte Position;
    public readonly NodeMoveType MoveType;
    public readonly bool Direction;

    /// <summary>
    /// Parses comma-separated byte values; at least eight are needed for the long conversion, and
    /// any beyond eight are ignored.
    /// </summary>
    public Node(string node)
        : this(node.Split(',').Select(i => Convert.ToByte(i.Trim())).ToArray())
    {
    }

    public Node(long hash, byte? position = null, NodeMoveType move = NodeMoveType.None, bool direction = true)
    {
        MoveType = move;
        Hash = hash;
        // Without a given position, the first zero byte is the empty slot; if there is none,
        // IndexOf returns -1, which the cast turns into 255.
        Position = position ?? (byte) Array.IndexOf(Bytes, (byte) 0);
        Direction = direction;
    }


    public Node(byte[] bytes, byte? position = null, NodeMoveType move = NodeMoveType.None, bool direction = true)
    {
        MoveType = move;
        Hash = BitConverter.ToInt64(bytes, 0);
        Position = position ?? (byte) Array.IndexOf(Bytes, (byte) 0);
        Direction = direction;
    }

    public byte[] Bytes
    {
        // The cell order follows BitConverter's platform byte order.
        get { return BitConverter.GetBytes(Hash); }
    }

    public byte PreviousPosition
    {
        get
        {
            if (MoveType == NodeMoveType.None)
                return 255;
            // Each axis offset at the new slot is the negation of the offset that led there, so
            // adding it gives the earlier slot; for example, Position 1 after an X move gives 1 +
            // 4 = 5.
            var shift = Shifts[Position][(byte) MoveType];
            var previous = Position + shift;

            return (byte) previous;
        }
    }

    /// <summary>
    /// Lazily yields the X, Y and Z neighbours in that order. One byte array is shared across them,
    /// which works because the private Move copies it before changing anything.
    /// </summary>
    public IEnumerable<Node> Move()
    {
        var bytes = this.Bytes;
        for (byte i = 0; i < 3; i++)
        {
            yield return Move((NodeMoveType) i, bytes);
        }
    }

    /// <summary>
    /// Only the Direction flag flips; the cells and position stay the same.
    /// </summary>
    public Node ChangeDirection()
    {
        if (MoveType == NodeMoveType.None)
            return this;
        return new Node(Hash, Position, MoveType, !Direction);
    }

    public Node Move(NodeMoveType move)
    {
        return Move(move, Bytes);
    }

    /// <summary>
    /// Assumes Position holds the zero cell. Example: cells [0,3,...] at Position 0 moved along Z
    /// use shift 1, so the 3 goes to index 0, index 1 becomes 0, and the new node has Position 1
    /// with Direction true.
    /// </summary>
    private Node Move(NodeMoveType move, byte[] bytes)
    {
        var shift = Shifts[Position][(byte) move];
        var newPosition = Position + shift;
        var newBytes = new[]
        {
            bytes[0], bytes[1], bytes[2], bytes[3], bytes[4], bytes[5], bytes[6],
            bytes[7]
        };
        newBytes[Position] = bytes[newPosition];
        newBytes[newPosition] = 0;

        return new Node(newBytes, (byte) newPosition, move, shift > 0);
    }

    public override string ToString()
    {
        return string.Format("[{0}] ( Position = {1}, MoveType = {3}{2} )",
            string.Join(", ", Bytes.Select(b => b.ToString()).ToArray()), Position, MoveType,
            MoveType != NodeMoveType.None ? (Direction ? "+" : "-") : string.Empty);
    }

    public IEnumerator<Node> GetEnumerator()
    {
        // Enumerating a node yields just that node, as a one-element sequence.
        return new[] {this}.Cast<Node>().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public static implicit operator Node(byte[] bytes)
    {
        return new Node(bytes);
    }

    public static implicit operator Node(long hash)
    {
        return new Node(hash);
    }
}
