/*
 * Numbers every building type, wonder and civilization-specific building, and holds a building's
 * yields per stat in BuildingsProductionInfo. Values from None at 0 through Military_Base at 38
 * are set by hand. Later members are numbered implicitly, so their values depend on their
 * position.
 */
namespace DalreLor.Shared.Game
{
    public enum BuildingTypeEnum
    { 
        /// <summary>
        /// None is 0, so a default-initialized BuildingTypeEnum field reads as None.
        /// </summary>
        None = 0,

        Palace = 1,
        Barracks = 2,
        Circus = 3,
        Granary = 4,
        Library = 5,
        Monument = 6,
        Stone_Works = 7,
        Walls = 8,
        Water_Mill = 9,
        Aqueduct = 10,
        Colosseum = 11,
        Courthouse =   12,
        Lighthouse =   13,
        Market =       14,
        Mint =         15,
        Stable =       16,
        Temple =       17,
        Armory =       18,
        Castle =       19,
        Forge =        20,
        Garden =       21,
        Harbor =       22,
        Workshop =     23,
        Arsenal =      24,
        Observatory =  25,
        Opera_House =  26,
        Seaport =      27,
        Theatre =      28,
        Windmill =     29,
        Factory =      30,
        Hospital =     31,
        Hydro_plant =  32,
        Military_Academy =33,
        Museum =       34,
        Public_School =35,
        Stock_Exchange=36,
        Broadcast_Tower=37,
        Military_Base = 38,
        /// <summary>
        /// Research_Lab has no explicit value, so it takes 39, one past Military_Base. Each member
        /// after it adds one: Stadium is 40, Medical_Lab 41 and Solar_Plant 43. Inserting or
        /// reordering any member from here on shifts the numbers of all members below it.
        /// </summary>
        Research_Lab,
        Stadium,
        Medical_Lab,
        Nuclear_Plant,
        Solar_Plant,

        Spaceship_Factory,

        WW_Temple_of_Artemis,
        WW_Great_Library,
        WW_Pyramids,
        WW_Stonehenge,
        WW_Colossus,
        WW_Great_Lighthouse,
        WW_Great_Wall,
        WW_Hanging_Gardens,
        WW_Angkor_Wat,
        WW_Chichen_Itza,
        WW_Hagia_Sophia,
        WW_Machu_Picchu,
        WW_Notre_Dame,
        WW_Forbidden_Palace,
        WW_Himeji_Castle,
        WW_Porcelain_Tower,
        WW_Sistine_Chapel,
        WW_Taj_Mahal,
        WW_Big_Ben,
        WW_Bradenburg_Gate,
        WW_Louvre,
        WW_Effel_Tower,
        WW_Kremlin,
        WW_Statue_Of_Liberty,
        WW_Cristo_Redentor,
        WW_Pentagon,
        WW_Sydney_Opera_House,
        WW_International_Space_Station,
        WW_United_Nations,
        Amphitheater,
        University,

        U_Ironworks,
        Bank,
        Zoo,

        WW_Globe_Theatre,

        U_Manhattan_Project,
        WW_Hubble_Telescope,

        Wealth,
        Science,

        //Civilization specific
        Caravansary,
        Coffee_House,
        Floating_Gardens,
        PaperMill,
        BurialTomb,
        Hanse,
        Mughal_Fort,
        Candi,
        Pyramid,
        Satrap_Court,
	    Ducal_Stable,
        Krepost,
        HooverDam,
	    BritishMuseum,
	    Pantheon,
	    Odeon,
	    Feitoria,
        Forum,
	    Citadel,
	    Hammam,
	    CNTower,
        AncientNara,
        AnandaPahto,
    }

    /// <summary>
    /// Groups a building's effects by stat: the first block holds flat amounts and the second holds
    /// percentage amounts for the same stats.
    /// </summary>
    public struct BuildingsProductionInfo
    {
        public int food;
        public int production;
        public int gold;
        public int search;
        public int defense;
        public int culture;
        public int happy;
        /// <summary>
        /// goldMaintenance is the only flat field with no matching percent field below.
        /// </summary>
        public int goldMaintenance;

        public int foodPercent;
        public int productionPercent;
        public int goldPercent;
        public int searchPercent;
        public int defensePercent;
        public int culturePercent;
	    public int happyPercent;
    }
}
