/*
 * Names the special abilities a civilization can hold, such as unit bonuses, construction bonuses
 * and trade or gold bonuses.
 */
namespace DalreLor.Shared.Game
{
    public enum CivilizationAbilityEnum
    {
        /// <summary>
        /// No member sets a value, so each takes its position counting from zero: Merchant is 0,
        /// WorldWonderDouble 12 and MeleeUnitBonus 34. Inserting a member renumbers all that
        /// follow.
        /// </summary>
        Merchant,
        LandedElite,
        Worker,
        WarriorCode,
        MilitaryTradition,
        FreeThought,
        MaritimInfra,
        MerchantNavy,
        CulturalCenters,
        LandUnitBonus,
        DiscountTile50,
        NavalUnitBonus,

        WorldWonderDouble,

        BarbarianMoreGold,
        StrategicResourceBonus,
        WonderProductionBonus,
        UnhappinessCitiesHalved,
        FishingBoatBonus,
        BonusProductionCapitalBuilding,
        GoldCultureBonusWonder,
        ShipPromotion,
        LuxuryResourceBonus,
        CitiesGoldBonus,
        CitiesCultureBonus,
        MountedUnitBonus,
        BonusUnitKilled,
        TheatreBonus,
        MilitaryBuildingConstructionBonus,
        TradeRouteBonus,
        ExpansionBonus,
        SettlerProdBonus,
        HealthBuildingConstructionBonus,
        FreeMonumentTradingPostBonus,
        MinerBuildingBonus,
        MeleeUnitBonus,
    }
}
