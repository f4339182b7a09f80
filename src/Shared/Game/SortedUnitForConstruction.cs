/*
 * Pairs a UnitType with a floating-point points value.
 */
using DalreLor.Shared.Game;

namespace DalreLor.Shared.Game
{
	public struct SortedUnitForConstruction
	{
		public float points;
		public UnitType unitType;
	};
}
