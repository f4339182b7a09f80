using System;
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Game;

namespace DalreLor.Shared.UI
{
    /// <summary>
    /// The notification window: one button per notification, under gridNotification.
    /// </summary>
    public class UINotificationHelper : MonoBehaviour
    {
        public GameObject gridNotification;

        /// <summary>
        /// Adds a notification button about the unit, city, player or building concerned (null
        /// when none) and returns it.
        /// </summary>
        public Button AddNotification(NotificationType notification, Unit unit, City city, Player player, BuildingType building = null)
        {
            throw new NotImplementedException("#9");
        }
    }
}
