/*
 * Names the map resource types in three commented groups: bonus, strategic and luxury.
 */
namespace DalreLor.Shared.Game
{
    public enum ResourceTypeEnum
    {
        /// <summary>
        /// None is 0, and the groups then run from Milk 1 to Gold 8, from Coal 9 to Aluminium 16,
        /// and from Stone 17 to Citrus 21.
        /// </summary>
        None,

        ///////////////////////////////////////////////////////////////
        //Bonus//
        Milk,
        Wheat,
        Banana,
        Corn,
        Meat,
        Fish,
        Wine,
        Gold,

        ///////////////////////////////////////////////////////////////
        //Strategic//
        Coal,
        Horse,
        Sheep,
        Oil,
        Uranium,
        Sugar,
        Iron,
        Aluminium,

        ///////////////////////////////////////////////////////////////
        //Luxury//
        Stone,
        Gems,
        Marble,
        Ivory,
        Citrus
    }
}
