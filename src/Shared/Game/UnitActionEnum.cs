/*
 * Names unit actions, from moving and attacking to embarking and upgrading.
 */
namespace DalreLor.Shared.Game
{
    public enum UnitActionEnum
    {
        /// <summary>
        /// City is 0, so a default UnitActionEnum is City, while None sits at 12.
        /// </summary>
        City,
        Move,
        Nothing,
        Disband,
        Attack,
        Rest,
        Bombarde,
        Improve,
        Repair,
        Clean,

        Trade, // marchand
	    Defend,
        None,
        Die,

	    GoForEmbark,
        WaitOnUnit,

        Sentry,
	    GoForDesembark,

        Alert,

        AutoImprove,

        Upgrade,
        Promotion,

        RoadTo, // route vers une ville 
    }
}
