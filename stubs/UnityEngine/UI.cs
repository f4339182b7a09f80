// Stand-in for the Unity engine: UnityEvents, UI behaviours (Graphic, Text, Image, Button).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> m_listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_listeners.RemoveAll(listener => listener == call);
        }

        /// <summary>
        /// Calls the listeners in the order they were added (those present when it starts).
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction listener in m_listeners.ToArray())
            {
                if (listener != null)
                {
                    listener();
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        Color m_color = Color.white;

        /// <summary>
        /// Write-only in this stub, unlike Unity's Graphic.color, which can also be read.
        /// </summary>
        public virtual Color color
        {
            set { m_color = value; }
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }
    }

    public class Image : MaskableGraphic
    {
    }

    public class Selectable : UIBehaviour
    {
        bool m_interactable = true;

        public bool interactable
        {
            get { return m_interactable; }
            set { m_interactable = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent m_onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_onClick; }
        }

        internal override void AfterCopy()
        {
            // Listeners added at run time belong to the original button only.
            m_onClick = new ButtonClickedEvent();
        }
    }
}
