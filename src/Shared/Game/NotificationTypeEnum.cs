/*
 * Lists the notification kinds: attacks, losses and captures of units and cities, approaching
 * enemies, wonders, war and peace, idle units, cities without food, and eliminated players.
 */
using DalreLor.Shared.Game;

namespace DalreLor.Shared.Game
{
    public enum NotificationTypeEnum
    {
        None,

        UnitAttacked,
	    CityAttacked,

	    UnitDestroyed,
	    CityDestroyed,

	    CityCaptured,
	    UnitCaptured,

        EnemyUnitsApproaching,

	    WWConstructedByOther,

	    CityConstructionQueueEmpty,

        WarDeclared,
        PeaceDeclared,

        UnitNoAction,
        CityNoFood,

	    SearchNothing,
	    WWConstructed,

	    PlayerEliminated,

    }
}
