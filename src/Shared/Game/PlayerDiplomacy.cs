namespace DalreLor.Shared.Game
{
    /// <summary>
    /// What a player knows of its relation with another player.
    /// </summary>
    public class PlayerDiplomacy
    {
        public Player player;
        public DiplomacyTypeEnum diplomacy;
        /// <summary>
        /// Turn number of the last proposition exchanged.
        /// </summary>
        public int lastCommunication;
        public PlayersDiplomacyProposition lastProposition;
        public DiplomacyPropositionResult lastPropositionResult;
        /// <summary>
        /// How many answers in a row were the same as the last one.
        /// </summary>
        public int nbSame;
    }
}
