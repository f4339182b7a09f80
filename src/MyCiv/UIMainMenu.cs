using UnityEngine;
using DalreLor.Shared.UI;

namespace DalreLor.MyCiv
{
    /// <summary>
    /// The main menu scene's script.
    /// </summary>
    public class UIMainMenu : MonoBehaviour
    {
        public UIMessageBoxHelper messageBoxHelper;
        public GameObject panCreateParty;
        public GameObject panCreateJoinParty;
    }
}
