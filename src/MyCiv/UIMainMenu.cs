using UnityEngine;
using UnityEngine.SceneManagement;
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

        void Start()
        {
            Global.mainMenu = this;
            SceneManager.sceneLoaded += Global.SceneManager_sceneLoaded;
            // ClearVariables first: it creates the worldParam that LoadGameConfig fills.
            Global.ClearVariables();
            Global.LoadGameConfig();
            Global.LoadSavedGamesInfo();
            Global.LoadCitiesName();
        }
    }
}
