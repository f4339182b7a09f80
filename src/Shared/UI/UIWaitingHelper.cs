using System;
using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The waiting message shown while the computer players play.
    /// </summary>
    public class UIWaitingHelper : MonoBehaviour
    {
        public Text txtMessage;

        public void SetText(string text)
        {
            txtMessage.text = text;
        }
    }
}
