namespace DalreLor.Shared.Game
{
    /// <summary>
    /// One side of a diplomacy proposition.
    /// </summary>
    public class DiplomacyOffer
    {
        public Player player;
        /// <summary>
        /// Gold given by this side.
        /// </summary>
        public int point;
        /// <summary>
        /// Null when the side proposes no treaty.
        /// </summary>
        public DiplomacyTypeEnum? treaty;
    }
}
