using System.Collections.Generic;

namespace DalreLor.Shared.Game
{
    /// <summary>
    /// A group of a computer player's units sent against one city or one unit.
    /// </summary>
    public class Tactical
    {
        public List<Unit> units = new List<Unit>();
        public UnitActionEnum action;
        public City targetCity;
        public Unit targetUnit;
        public int currentPower;
    }
}
