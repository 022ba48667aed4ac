// Stand-in for the Unity engine: the UI components and events (nothing is drawn).
using System;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action _listeners;

        public void AddListener(Action listener)
        {
            _listeners += listener;
        }

        public void Invoke()
        {
            _listeners?.Invoke();
        }
    }

    public class UnityEvent<T>
    {
        Action<T> _listeners;

        public void AddListener(Action<T> listener)
        {
            _listeners += listener;
        }

        public void Invoke(T value)
        {
            _listeners?.Invoke(value);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Image : Graphic
    {
        public float fillAmount { get; set; } = 1;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Behaviour
    {
        bool _isOn = true;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn != value)
                {
                    _isOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
