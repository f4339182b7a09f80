using System;
using UnityEngine;
using UnityEngine.UI;
using DalreLor.Shared.Camera;
using DalreLor.Shared.Game;
using DalreLor.Shared.Hex;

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
            GameObject item = new GameObject(notification.type.ToString(), typeof(RectTransform), typeof(Button));
            item.transform.SetParent(gridNotification.transform);
            GameObject label = new GameObject("Text", typeof(RectTransform), typeof(Text));
            label.transform.SetParent(item.transform);
            label.GetComponent<Text>().text = notification.name;
            Button button = item.GetComponent<Button>();
            if (unit != null)
                button.onClick.AddListener(() => HexWorld.instance.SelectUnitAndSeeIt(unit));
            else if (city != null)
                button.onClick.AddListener(() => CameraHelper.instance.MovePositionToGameObject(city.unityCityObject));
            return button;
        }
    }
}
