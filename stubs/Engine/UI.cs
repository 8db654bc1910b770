// Stand-in for the engine's UI: texts, images, buttons, sliders, toggles, input fields, canvas
// groups and canvases, and the UnityEvents they raise. Nothing is drawn; the host reads the values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Canvas : Behaviour, IRectComponent
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour, IRectComponent
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void Invoke() { foreach (var l in _listeners.ToArray()) l(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => _listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (var l in _listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : Behaviour, IRectComponent
    {
        public Color color = Color.white;
        [NonSerialized] float _alphaFrom = 1f, _alphaTo = 1f, _fadeStart, _fadeTime;

        public RectTransform rectTransform => (RectTransform)transform;

        /// <summary>The alpha CrossFadeAlpha has reached (drawn over the colour's own alpha).</summary>
        public float CrossFadedAlpha =>
            _fadeTime <= 0 ? _alphaTo : Mathf.Lerp(_alphaFrom, _alphaTo, (Time.unscaledTime - _fadeStart) / _fadeTime);

        /// <summary>
        /// The ignoreTimeScale argument is never read: this stub always times the fade on unscaled
        /// time, while Unity follows the scaled clock when it is false.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            _alphaFrom = CrossFadedAlpha;
            _alphaTo = alpha;
            _fadeStart = Time.unscaledTime;
            _fadeTime = duration;
        }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public TextAnchor alignment;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour, IRectComponent
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] float m_Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        /// <summary>Raises onValueChanged when the clamped value changes.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (value == m_IsOn) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }
}
