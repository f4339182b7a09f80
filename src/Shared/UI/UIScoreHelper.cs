using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The score board: one UIPlayerScoreHelper line per player, ranked by the score shown.
    /// </summary>
    public class UIScoreHelper : MonoBehaviour
    {
        public GameObject playerScorePrefab;
        public Text txtTitle;

        /// <summary>
        /// Adds the player's line to the board and gives it to player.scoreHelper.
        /// </summary>
        public void AddHelper(Player player)
        {
            GameObject line = (GameObject)Instantiate(playerScorePrefab);
            line.transform.SetParent(transform);
            player.scoreHelper = line.GetComponent<UIPlayerScoreHelper>();
            player.scoreHelper.txtLeaderName.text = player.civilization.leaderName;
            player.scoreHelper.imgBackground.color = player.color;
        }

        /// <summary>
        /// Ranks the lines by their score and shows the board under the given title.
        /// </summary>
        public void SortAndShow(string title)
        {
            List<UIPlayerScoreHelper> lines = new List<UIPlayerScoreHelper>();
            for (int i = 0; i < transform.childCount; i++)
            {
                UIPlayerScoreHelper line = transform.GetChild(i).GetComponent<UIPlayerScoreHelper>();
                if (line != null)
                {
                    lines.Add(line);
                }
            }
            lines.Sort((a, b) => b.score.CompareTo(a.score));
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].transform.SetSiblingIndex(i);
            }
            txtTitle.text = title;
            gameObject.SetActive(true);
        }
    }
}
