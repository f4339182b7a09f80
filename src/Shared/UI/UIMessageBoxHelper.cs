using UnityEngine;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The main menu's message box.
    /// </summary>
    public class UIMessageBoxHelper : MonoBehaviour
    {
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
