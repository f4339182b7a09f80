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

        /// <summary>
        /// Centers uiToMove on objTarget, then shifts it left by half of each width; for example
        /// widths 100 and 60 move it 80 units left.
        /// </summary>
        public void UpdateUIMove()
        {
            gameObject.SetActive(true);
            Rect screenRect = Shared.Utils.Utils.GetScreenRect(objTarget);
            Vector2 screenRectCenter = new Vector2(screenRect.x + screenRect.width / 2, screenRect.y + screenRect.height / 2);
            RectTransform rectUI = (RectTransform)uiToMove.transform;
            rectUI.position = screenRectCenter;
            Vector2 uiPos = rectUI.anchoredPosition;
            uiPos.x -= rectUI.sizeDelta.x / 2;
            uiPos.x -= objTarget.sizeDelta.x / 2;
            rectUI.anchoredPosition = uiPos;
        }

        public Rect GetScreenRect(RectTransform rectTransform)
        {
            Vector3[] worldCorners = new Vector3[4];
            rectTransform.GetWorldCorners(worldCorners);

            // Starting from infinities lets the first corner set every bound.
            var min_x = float.PositiveInfinity;
            var max_x = float.NegativeInfinity;
            var min_y = float.PositiveInfinity;
            var max_y = float.NegativeInfinity;

            for (int j = 0; j < 4; j++)
            {
                // A null camera maps world corners directly to screen points, which holds only for
                // screen-space overlay canvases.
                Vector3 sp = RectTransformUtility.WorldToScreenPoint(null, worldCorners[j]);
                if (sp.x < min_x)
                    min_x = sp.x;
                if (sp.x > max_x)
                    max_x = sp.x;
                if (sp.y < min_y)
                    min_y = sp.y;
                if (sp.y > max_y)
                    max_y = sp.y;
            }

            Rect screenRect = new Rect(min_x, min_y, max_x - min_x, max_y - min_y);
            return screenRect;
        }
    }
}
