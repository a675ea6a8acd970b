// Stand-in for Unity's UI package (UnityEngine.UI): the members the game's scripts use, nothing drawn.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
        public Font font;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }

    public class Image : Component
    {
        float fill = 1f;

        /// <summary>Kept within 0..1, as Unity does.</summary>
        public float fillAmount
        {
            get => fill;
            set => fill = Math.Clamp(value, 0f, 1f);
        }
    }
}
