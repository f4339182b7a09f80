using UnityEngine;
using DalreLor.MyCiv;

namespace DalreLor.Shared.Utils
{
    /// <summary>
    /// Gives the text of a key in the language of the game settings.
    /// </summary>
    public class TranslationManager : MonoBehaviour
    {
        public string GetTranslation(string key)
        {
            return Global.translations.Find(k => k.name == key && k.language == Global.worldParam.language).value;
        }
    }
}
