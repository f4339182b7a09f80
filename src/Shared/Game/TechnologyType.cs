namespace DalreLor.Shared.Game
{
    public class TechnologyType
    {
        public TechnologyTypeEnum type;
        /// <summary>
        /// Search points needed to earn the technology.
        /// </summary>
        public int cost;
    }
}
