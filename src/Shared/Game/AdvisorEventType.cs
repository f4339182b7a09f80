using DalreLor.Shared.UI;
using UnityEngine;

namespace DalreLor.Shared.Game
{
    /// <summary>
    /// A tip that an advisor gives: pointed at a 3D object (targetObject) or at a UI element
    /// (targetUI), or shown on its own at screenPos.
    /// </summary>
    public class AdvisorEventType
    {
        public AdvisorEventTypeEnum type;
        public string name;
        /// <summary>
        /// Name of the event this one follows, or null.
        /// </summary>
        public string parent;
        public Advisor advisor;
        public bool alreadyDisplayed;
        public TooltipArrow arrow;
        public bool blockBackground;
        /// <summary>
        /// Translation key of the text shown.
        /// </summary>
        public string keyDico;
        public AdvisorScreenPosEnum screenPos;
        /// <summary>
        /// Name of the event's picture in Resources.
        /// </summary>
        public string sprite;
        public GameObject targetObject;
        public GameObject targetUI;
        /// <summary>
        /// Seconds the tip stays on screen.
        /// </summary>
        public float timeToDisplay;
    }
}
