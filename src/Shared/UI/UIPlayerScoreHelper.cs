using System;
using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// One player's line on the score board.
    /// </summary>
    public class UIPlayerScoreHelper : MonoBehaviour
    {
        public Text txtLeaderName;
        public Image imgBackground;

        /// <summary>
        /// Shows the score's text and keeps its value for the ranking.
        /// </summary>
        public void UpdateInfo(string text, int score)
        {
            throw new NotImplementedException("#11");
        }
    }
}
