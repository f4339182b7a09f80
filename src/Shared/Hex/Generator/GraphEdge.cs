namespace DalreLor.Shared.Hex.Generator
{
	/// <summary>
	/// An edge of the map graph between the corners v0 and v1.
	/// </summary>
	public class GraphEdge
	{
		public Corner v0, v1;
		public int river;  // volume of water, or 0
	}
}
