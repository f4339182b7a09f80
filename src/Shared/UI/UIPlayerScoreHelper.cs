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
        public Text txtScore;
        public int score;

        /// <summary>
        /// Shows the score's text and keeps its value for the ranking.
        /// </summary>
        public void UpdateInfo(string text, int score)
        {
            txtScore.text = text;
            this.score = score;
        }
    }
}
