using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The technology panel: what the current research brings.
    /// </summary>
    public class UITechnologyHelper : MonoBehaviour
    {
        public Text txtTechArmy;
        public Text txtTechGold;
        public Text txtTechHealth;
    }
}
