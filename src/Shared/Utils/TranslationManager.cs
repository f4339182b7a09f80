using System;
using UnityEngine;

namespace DalreLor.Shared.Utils
{
    /// <summary>
    /// Gives the text of a key in the language of the game settings.
    /// </summary>
    public class TranslationManager : MonoBehaviour
    {
        public string GetTranslation(string key)
        {
            throw new NotImplementedException("#7");
        }
    }
}
