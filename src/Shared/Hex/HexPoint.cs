using UnityEngine;

namespace DalreLor.Shared.Hex
{
    /// <summary>
    /// A tile position on the odd-r hex layout (odd rows shifted right). The cube coordinates used
    /// by DistanceTo are cached: call RecalculateVector3 after changing x or y.
    /// </summary>
    public struct HexPoint
    {
        public int x;
        public int y;
        public Vector3 cube;

        public HexPoint(int x, int y)
        {
            this.x = x;
            this.y = y;
            cube = Vector3.zero;
            RecalculateVector3();
        }

        public void RecalculateVector3()
        {
            float q = x - (y - (y & 1)) / 2;
            cube = new Vector3(q, -q - y, y);
        }

        public int DistanceTo(HexPoint pt)
        {
            return (int)Mathf.Max(Mathf.Abs(cube.x - pt.cube.x), Mathf.Max(Mathf.Abs(cube.y - pt.cube.y), Mathf.Abs(cube.z - pt.cube.z)));
        }

        public static bool operator ==(HexPoint a, HexPoint b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(HexPoint a, HexPoint b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is HexPoint && this == (HexPoint)obj;
        }

        public override int GetHashCode()
        {
            return x * 397 ^ y;
        }

        public override string ToString()
        {
            return x + ";" + y;
        }
    }
}
