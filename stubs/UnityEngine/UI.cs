// A stand-in for Unity's UI, events, EventSystem, TextMeshPro, Cinemachine and Animation Rigging
// packages, as far as the game's scripts call them: Unity is not on these machines. Nothing is drawn;
// the host program sends the pointer events itself.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        [NonSerialized] private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        [NonSerialized] private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public float scaleFactor = 1f;
        public int sortingOrder;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public Material material;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue does not re-clamp the current value here, while Unity's
        /// Slider re-clamps it when either limit is set.
        /// </summary>
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] private float sliderValue;

        public float value
        {
            get => sliderValue;
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == sliderValue) return;
                sliderValue = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class CanvasScaler : Behaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class EventSystem : Behaviour { }
    public class BaseInputModule : Behaviour { }
    public class StandaloneInputModule : BaseInputModule { }

    public class PointerEventData
    {
        public Vector2 position;
        /// <summary>
        /// The event system argument is ignored here.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace Unity.Cinemachine
{
    using UnityEngine;

    public class CinemachineCamera : Behaviour
    {
        public Transform Follow;
        public Transform LookAt;
        public int Priority;
    }

    public class CinemachineBasicMultiChannelPerlin : Behaviour
    {
        public float AmplitudeGain;
    }
}

namespace UnityEngine.Animations.Rigging
{
    public class Rig : Behaviour
    {
        public float weight = 1f;
    }

    public struct TwoBoneIKConstraintData
    {
        public Transform target;
    }

    public class TwoBoneIKConstraint : Behaviour
    {
        public TwoBoneIKConstraintData data;
    }
}
