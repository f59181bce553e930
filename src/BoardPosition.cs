/*
 * Integer grid coordinate used both as a board position and as an offset or direction, with
 * arithmetic operators, two distance measures and JSON read and write through JSONWrapper. Each
 * operator and helper returns a new instance, so results never share state with their operands.
 */
using UnityEngine;

public class BoardPosition : IJSONEncodable, IJSONEntity 
{
    public int x;
    public int y;

    public BoardPosition () {}

    public BoardPosition (int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    // around the corners counts as 1, not diagonals as 2
    public static int Distance (BoardPosition a, BoardPosition b)
    {
        var d = a - b;

        // Example: from (0,0) to (3,1), d is (-3,-1) and the result is 3, the larger axis
        // difference.
        return (Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y)));
    }

    public static int OrthogonalDistance (BoardPosition a, BoardPosition b)
    {
        var d = a - b;

        // Sums both axis differences, so the same (0,0) to (3,1) pair gives 4.
        return (Mathf.Abs(d.x) + Mathf.Abs(d.y));
    }

    public BoardPosition Reverse ()
    {
        BoardPosition c = this.Clone();

        // Negates each axis, so (2,-1) becomes (-2,1).
        if (c.x != 0) c.x = -c.x;
        if (c.y != 0) c.y = -c.y;

        return c;
    }

    public BoardPosition ToDirection ()
    {
        BoardPosition c = this.Clone();

        // Clamps each axis to -1..1, turning an offset into a unit step, e.g. (3,-2) becomes
        // (1,-1) and (0,5) becomes (0,1).
        if (c.x > 1) c.x = 1;
        if (c.x < -1) c.x = -1;

        if (c.y > 1) c.y = 1;
        if (c.y < -1) c.y = -1;
            
        return c;
    }
    
    public BoardPosition Clone ()
    {
        return new BoardPosition
        {
            x = this.x, 
            y = this.y
        };
    }

    public override string ToString ()
    {
        return ("(" + x + "," + y + ")");
    }

    public virtual void PopulateFromJSON(JSONWrapper json)
    {
        json.Get("x", ref x);
        json.Get("y", ref y);
    }

    public virtual string ConvertToJSON()
    {
        JSONWrapper json = new JSONWrapper();

        json.Put("x", x);
        json.Put("y", y);
        return json.ConvertToJSON();
    }

    public static BoardPosition operator + (BoardPosition a, BoardPosition b)
    {
        return new BoardPosition(a.x + b.x, a.y + b.y);
    }

    public static BoardPosition operator - (BoardPosition a, BoardPosition b)
    {
        return new BoardPosition(a.x - b.x, a.y - b.y);
    }

    public static BoardPosition operator * (BoardPosition a, int b)
    {
        return new BoardPosition(a.x * b, a.y * b);
    }

    public static bool operator == (BoardPosition a, BoardPosition b)
    {
        // Returns true when both are null or are the same reference.
        if (object.Equals(a, b))
            return true;

        // Casting to object stops this check from calling this operator again and recursing.
        if ((a as object) == null || (b as object) == null)
            return false;

        return (a.x == b.x && a.y == b.y);
    }

    public static bool operator != (BoardPosition a, BoardPosition b)
    {
        return (!(a == b));
    }
}
