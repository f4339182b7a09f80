namespace DalreLor.Shared.Game
{
    /// <summary>
    /// One entry of the translation file (Resources/Translations/MyCiv.xml).
    /// </summary>
    public class Key
    {
        public string name;
        /// <summary>
        /// The language of value, as worldParam.language names it (English, French).
        /// </summary>
        public string language;
        public string value;
    }
}
