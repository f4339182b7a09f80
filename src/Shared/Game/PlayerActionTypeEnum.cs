/*
 * Names the actions a player can take, from declaring war to an exchange.
 */
using DalreLor.Shared.Game;

namespace DalreLor.Shared.Game
{
    public enum PlayerActionTypeEnum
    {
        None,

        DeclareWar,

        AskForPeace,
	    AskForWar,

	    BeAllied,

        Exchange,

        PrepareForWar,
    }
}
