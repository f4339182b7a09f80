using DalreLor.Shared.Game;

namespace DalreLor.Shared.Hex
{
    /// <summary>
    /// The settings of a world: the user's options read from Config.dat (graphics, sound,
    /// language, name), the game's options (opponents, barbarians, fog, difficulty) and the
    /// climate and biome shares that island generation reads.
    /// </summary>
    public class HexWorldParam
    {
        /// <summary>
        /// Normal is 0: an unset fog reads as Normal. Config.dat stores the value as a number.
        /// </summary>
        public enum FogOfWarEnum
        {
            Normal,
            Advanced
        }

        /// <summary>
        /// Normal is 0: an unset climate reads as Normal.
        /// </summary>
        public enum WorldClimatEnum
        {
            Normal,
            Dry,
            Wet
        }

        // Graphics, sound and user options (Config.dat)
        public int nbTrees;
        public int nbBillBoards;
        public bool isResourceAnimated;
        public bool isUnitsAnimated;
        public float beachResolution;
        public bool bumpMapping;
        public bool waterAnimated;
        public bool shadow;
        public bool showEnemyActions;
        public string language = "English";
        public FogOfWarEnum fogOfWar;
        public float musicVolume;
        public float soundVolume;
        public bool oneClickUnitMovement;
        public string playerName;
        public int antiAliasing;

        // Game options
        public int nbAI;
        public bool onlyAI;
        public bool useFogOfWar;
        public bool withBarbarians;
        public int barbarianQuantity;
        public AIDifficultyLevelEnum difficultyLevel;
        public bool testPerformances;

        // Island generation: climate and the share of each biome
        public WorldClimatEnum worldClimat;
        public int desertPercent;
        public int tundraPercent;
        public int mountainPercent;
        public int plainPercent;
        public int grassPercent;
        public int forestPercent;
        public int junglePercent;
        public int lakePercent;
        public int marshPercent;

        public HexWorldParam()
        {
        }

        /// <summary>
        /// Settings of a game whose players are, or are not, all computer players.
        /// </summary>
        public HexWorldParam(bool onlyAI)
        {
            this.onlyAI = onlyAI;
        }
    }
}
