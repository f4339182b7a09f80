/*
 * Tooltip arrow placements: None at 0, then the four sides, then the four corners.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalreLor.Shared.UI
{
    public enum TooltipArrow
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
