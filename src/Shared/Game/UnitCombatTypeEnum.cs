/*
 * Names unit combat types. None is last, at 10, so a default value is Ranged.
 */
namespace DalreLor.Shared.Game
{
    public enum UnitCombatTypeEnum
    {
        Ranged,
        Melee,
        RangedAndMelee,
        Mounted,
        Siege,
        Gunpowder,
        Armored,
        Bomber,
        Fighter,
        Bomb,
        None,
    }
}
