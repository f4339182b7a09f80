namespace DalreLor.Shared.Game
{
    /// <summary>
    /// None is 0, so an unset event reads as None; inserting a member renumbers every later one.
    /// </summary>
    public enum AdvisorEventTypeEnum
    {
        None,
        WhenGameStarted,


        TechnologyEarned, //After selected technology, 


        UnitTypeConstructed, //After first unit built
        UnitDimensionConstructed, //After first navy or arial unit


        EnemyUnitApproaching,


        BenefitExchangeWithOther,
        HelpNeededForCity,
        HelpNeededForOther,


        TechnologySuggestion,
        UnitSuggestion,


        Explanation,


        CityConstructed,
        CoastalCityConstructed,
    }
}
