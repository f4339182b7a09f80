using System;
using UnityEngine;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The score board: one UIPlayerScoreHelper line per player, ranked by the score shown.
    /// </summary>
    public class UIScoreHelper : MonoBehaviour
    {
        public GameObject playerScorePrefab;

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
            throw new NotImplementedException("#11");
        }
    }
}
