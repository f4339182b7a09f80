using UnityEngine;

namespace DalreLor.Shared.Utils
{
    public static class Utils
    {
        /// <summary>
        /// The screen rectangle that a RectTransform covers.
        /// </summary>
        public static Rect GetScreenRect(RectTransform rectTransform)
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
