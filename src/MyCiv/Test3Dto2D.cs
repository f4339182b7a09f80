/*
 * Positions a UI element beside a target RectTransform on screen. UpdateUIMove activates its own
 * object, centres uiToMove on the target's screen rectangle, then shifts it left by half of each
 * width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.MyCiv
{
    public class Test3Dto2D : MonoBehaviour
    {
        public RectTransform objTarget;
        public GameObject uiToMove;

        public Test3Dto2D()
        {

        }

        public void UpdateUIMove()
        {
            gameObject.SetActive(true);
            Rect screenRect = Shared.Utils.Utils.GetScreenRect(objTarget);
            Vector2 screenRectCenter = new Vector2(screenRect.x + screenRect.width / 2, screenRect.y + screenRect.height / 2);
            RectTransform rectUI = (RectTransform)uiToMove.transform;
            rectUI.position = screenRectCenter;
            Vector2 uiPos = rectUI.anchoredPosition;
            // Example: if uiToMove is 100 wide and the target is 60 wide, x moves by -50 and then
            // -30, so -80 in all.
            uiPos.x -= rectUI.sizeDelta.x / 2;
            uiPos.x -= objTarget.sizeDelta.x / 2;
            rectUI.anchoredPosition = uiPos;
        }

        public Rect GetScreenRect(RectTransform rectTransform)
        {
            return Shared.Utils.Utils.GetScreenRect(rectTransform);
        }
    }
}
