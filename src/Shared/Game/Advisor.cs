using DalreLor.Shared.Hex;

namespace DalreLor.Shared.Game
{
    /// <summary>
    /// One of the game's advisors. A deactivated advisor shows none of its events.
    /// </summary>
    public class Advisor
    {
        public AdvisorTypeEnum type;
        public bool activated;
        /// <summary>
        /// Name of the advisor's picture in Resources.
        /// </summary>
        public string sprite;

        /// <summary>
        /// The advisor's text for a translation key.
        /// </summary>
        public string GetTranslation(string key)
        {
            return HexWorld.instance.translationManager.GetTranslation(key);
        }
    }
}
