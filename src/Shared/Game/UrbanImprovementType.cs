/*
 * Says which urban improvement stands on a hex; a road-building walk stops where its type differs
 * from the unit's order.
 */
namespace DalreLor.Shared.Game
{
    public class UrbanImprovementType
    {
        public UrbanImprovementTypeEnum type;
    }
}
