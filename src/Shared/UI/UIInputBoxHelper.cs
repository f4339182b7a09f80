using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The input box of the world screen and its answer buttons.
    /// </summary>
    public class UIInputBoxHelper : MonoBehaviour
    {
        public enum InputBoxTypeEnum
        {
            Ok,
            YesNo
        }

        public Text txtMessage;
        public Text txtInput;
        public Text txtPlaceholder;
        public Button btnOk;
        public Button btnYes;
        public Button btnNo;
    }
}
