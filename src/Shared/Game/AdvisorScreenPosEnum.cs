/*
 * Names nine spots on the screen where an advisor can be placed.
 */
namespace DalreLor.Shared.Game
{
    public enum AdvisorScreenPosEnum
    {
        Center,
        UpRight,
        UpLeft,
        Left,
        Right,
        DownRight,
        DownLeft,
        CenterUp,
        CenterDown,
    }
}
