/*
 * Names unit bonuses and abilities. BaseBonus through CannotEnterDeepOcean have fixed values from
 * 0 to 6.
 */
namespace DalreLor.Shared.Game
{
    public enum UnitAbilityTypeEnum
    {
        //Bonus
        BaseBonus = 0,
        CityBonus = 1,
        RangedBonus = 2,
        BonusAgainstUnitType = 3,

        //Ability
        IgnoreTerrainCost = 4,
        NoDefenseBonus = 5,
        CannotEnterDeepOcean = 6,
        
        /// <summary>
        /// Withdraw continues implicitly at 7, so CannotCaptureCity is 14.
        /// </summary>
        Withdraw,
        Interception,
        Evasion,

        CanSee,

        Heal,
        Carry,
        Invisible,
        CannotCaptureCity,
    };
}
