/*
 * Names unit dimensions. None is 3, so the default is Land.
 */
namespace DalreLor.Shared.Game
{
    public enum UnitDimensionEnum
    {
        Land,
        Naval,
        Air,
        None
    };
}
