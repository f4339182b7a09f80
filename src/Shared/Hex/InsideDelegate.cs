namespace DalreLor.Shared.Hex
{
    /// <summary>
    /// The island shape test that HexMap picks by its shape: true when the point (x, y), in map
    /// coordinates scaled to -1..1 from the map's middle, lies on land.
    /// </summary>
    public delegate bool InsideDelegate(double x, double y);
}
