using System;
using UnityEngine;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The waiting message shown while the computer players play.
    /// </summary>
    public class UIWaitingHelper : MonoBehaviour
    {
        public void SetText(string text)
        {
            throw new NotImplementedException("#9");
        }
    }
}
