namespace DalreLor.Shared.Game
{
    /// <summary>
    /// One entry of the translation file (Resources/Translations/MyCiv.xml).
    /// </summary>
    public class Key
    {
    }
}
