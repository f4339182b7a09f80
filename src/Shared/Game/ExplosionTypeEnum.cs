/*
 * Names the explosion kinds, with None at 0 for no explosion.
 */
namespace DalreLor.Shared.Game
{
    public enum ExplosionTypeEnum
    {
        None,

        Rock,
        Balistic,

        Obus,

        Missile,
        Nuke,

        BigObus,
    }
}
