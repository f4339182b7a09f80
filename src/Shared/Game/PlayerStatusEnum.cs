/*
 * Names a player's status: None, Ready, Busy or Playing.
 */
namespace DalreLor.Shared.Game
{
    public enum PlayerStatusEnum
    {
        None,
        Ready,
        Busy,
        Playing
    }
}
