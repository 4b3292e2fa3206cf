/*
 * A tile position on the level grid: x grows to the right, y grows upwards. Two coordinates are
 * equal when their x and y are, so lists can search them by value.
 */
public class TileCoordinates
{
    public int x;
    public int y;

    public TileCoordinates()
    {
    }

    public TileCoordinates(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public TileCoordinates Copy()
    {
        return new TileCoordinates(x, y);
    }

    public static TileCoordinates operator +(TileCoordinates a, TileCoordinates b)
    {
        return new TileCoordinates(a.x + b.x, a.y + b.y);
    }

    public static bool operator ==(TileCoordinates a, TileCoordinates b)
    {
        if (ReferenceEquals(a, b)) return true;
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(TileCoordinates a, TileCoordinates b)
    {
        return !(a == b);
    }

    public override bool Equals(object obj)
    {
        return this == (obj as TileCoordinates);
    }

    public override int GetHashCode()
    {
        return x * 397 ^ y;
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
