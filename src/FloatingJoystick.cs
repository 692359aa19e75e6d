/*
 * Turns pointer presses and drags on a singleton UI element into a two-axis input vector. On
 * pointer down it can move the background under the touch. Each drag then measures the pointer's
 * screen offset from the background's centre in units of its radius, applies a dead zone and a
 * clamp to unit length, and moves the handle to match. Release zeroes the input and can put the
 * background back in place, and Hide also clears the input while disabling the object. Other code
 * reads Input, or MovementInput, which maps the stick's Y onto world Z.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FloatingJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    /// <summary>
    /// When a second instance appears, it destroys its own GameObject in Awake.
    /// </summary>
    public static FloatingJoystick Instance { get; private set; }

    [SerializeField] private RectTransform backgroundRect;
    [SerializeField] private RectTransform handleRect;
    [SerializeField] private float handleRange = 1f;
    [SerializeField] private float deadZone = 0.1f;

    [Header("Dynamic")]
    [SerializeField] private bool dynamicPositioning = true;

    private Vector2 input = Vector2.zero;
    public Vector2 Input => input;

    /// <summary>
    /// Stick X stays X and stick Y becomes Z, with Y zero, for movement on the ground plane.
    /// </summary>
    public Vector3 MovementInput => new Vector3(input.x, 0f, input.y);

    private RectTransform baseRect;
    private Canvas canvas;
    private Camera canvasCamera;

    private Vector2 defaultBgPos;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
    }

    private void Start()
    {
        baseRect = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
        // Only a screen-space-camera canvas supplies a camera; otherwise the camera stays null,
        // which RectTransformUtility treats as screen-space overlay.
        if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
            canvasCamera = canvas.worldCamera;
        }
        defaultBgPos = backgroundRect.anchoredPosition;
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Debug.Log($"[JOYSTICK] Show() called. activeSelf={gameObject.activeSelf}, parent active={transform.parent.gameObject.activeSelf}, canvas sort order={GetComponentInParent<Canvas>()?.sortingOrder}");
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        input = Vector2.zero;
        handleRect.anchoredPosition = Vector2.zero;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (dynamicPositioning)
        {
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                baseRect, eventData.position, canvasCamera, out localPoint);

            // The touch point comes relative to the base rect's pivot, so this step makes it
            // relative to the background's anchor. Example: with a 400×400 base, pivot 0.5, anchor
            // (0,0) and the touch at (-100,-50), the background lands at (100,150).
            Vector2 pivotOffset = baseRect.pivot * baseRect.sizeDelta;
            backgroundRect.anchoredPosition =
                localPoint - (backgroundRect.anchorMax * baseRect.sizeDelta) + pivotOffset;
        }

        handleRect.anchoredPosition = Vector2.zero;
        // Running the drag logic at once makes a bare tap produce input without waiting for a drag
        // event.
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 radius = backgroundRect.sizeDelta / 2;
        Vector2 bgScreenPos = RectTransformUtility.WorldToScreenPoint(canvasCamera, backgroundRect.position);
        // Multiplying the radius by the canvas scale factor turns it into screen pixels, so the
        // input is 1 at the rim. For example, with a 200-wide background at scale 1, a pointer 150
        // px to the right gives an x of 1.5 before clamping.
        input = (eventData.position - bgScreenPos) / (radius * canvas.scaleFactor);

        HandleInput(input.magnitude, input.normalized);
        // The input is clamped first, so the handle stays within handleRange radii of the centre.
        handleRect.anchoredPosition = input * radius * handleRange;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        handleRect.anchoredPosition = Vector2.zero;
        input = Vector2.zero;

        if (dynamicPositioning)
        {
            backgroundRect.anchoredPosition = defaultBgPos;
        }
    }

    /// <summary>
    /// A magnitude at or below the dead zone becomes zero, a magnitude above 1 becomes the unit
    /// direction, and a value in between is kept raw; with a dead zone of 0.1, 0.05 gives zero and
    /// 1.5 gives length 1.
    /// </summary>
    private void HandleInput(float magnitude, Vector2 normalised)
    {
        if (magnitude > deadZone)
        {
            if (magnitude > 1)
            {
                input = normalised;
            }
        }
        else
        {
            input = Vector2.zero;
        }
    }
}
