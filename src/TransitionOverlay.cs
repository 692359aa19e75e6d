/*
 * Full-screen wipe that slides a RawImage from above the centre down to it (Show) and then on
 * below it (Hide), enabling its Canvas only while in use. Awake sizes the image from the
 * CanvasScaler reference resolution, or from 1920x1080 when there is none, and fills it with
 * either a vertical gradient texture or a solid colour. The tweens use unscaled time, so they
 * still play when Time.timeScale is 0, and each call kills the previous tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TransitionOverlay : MonoBehaviour
{
    [Header("Image Settings")]
    [SerializeField] private RawImage overlayImage;
    [SerializeField] private Gradient gradient;

    [SerializeField] private Color solidColor = Color.black; // сплошной цвет
    [SerializeField] private bool useGradient = true;        // переключатель

    private RectTransform rectTransform;
    private Canvas canvas;
    private CanvasScaler scaler;
    private Tween moveTween;

    private Vector2 offscreenTop, offscreenBottom, center;

    private void Awake()
    {
        rectTransform = overlayImage.rectTransform;
        canvas = GetComponent<Canvas>();
        scaler = GetComponentInParent<CanvasScaler>();

        if (scaler == null)
            scaler = FindObjectOfType<CanvasScaler>();

        SetupOverlay();
        canvas.enabled = false;
    }

    private void SetupOverlay()
    {
        Vector2 refRes = scaler != null ? scaler.referenceResolution : new Vector2(1920, 1080);

        // The width is the reference width plus 20 units, for example 1940 for 1920.
        float width = refRes.x + 20f;
        float height;

        if (useGradient)
        {
            // находим ключи alpha=1
            float firstOpaqueTime = 0f;
            float lastOpaqueTime = 1f;

            // Alpha keys are scanned from the front for the first fully opaque key and from the
            // back for the last one; if no key is opaque the times stay 0 and 1.
            foreach (var key in gradient.alphaKeys)
            {
                if (key.alpha == 1f)
                {
                    firstOpaqueTime = key.time;
                    break;
                }
            }
            for (int i = gradient.alphaKeys.Length - 1; i >= 0; i--)
            {
                var key = gradient.alphaKeys[i];
                if (key.alpha == 1f)
                {
                    lastOpaqueTime = key.time;
                    break;
                }
            }

            // высота видимой зоны
            float visibleFraction = lastOpaqueTime - firstOpaqueTime;
            // The image is stretched so that only its opaque band spans the screen: opaque keys at
            // 0.25 and 0.75 with a 1080 reference give 1080 / 0.5 = 2160.
            height = refRes.y / visibleFraction;

            // текстура градиента
            Texture2D tex = new Texture2D(1, 100);
            tex.wrapMode = TextureWrapMode.Clamp;
            Color[] cols = new Color[100];
            for (int i = 0; i < 100; i++)
            {
                // i / 99f maps the indices 0 to 99 onto 0 to 1, so both gradient ends are sampled.
                cols[i] = gradient.Evaluate(i / 99f);
            }
            tex.SetPixels(cols);
            tex.Apply();

            overlayImage.texture = tex;
            overlayImage.color = Color.white;
        }
        else
        {
            // Solid mode simply uses 1.2 times the reference height.
            height = refRes.y * 1.2f;
            overlayImage.texture = null;
            overlayImage.color = solidColor;
        }

        rectTransform.sizeDelta = new Vector2(width, height);

        offscreenTop = new Vector2(0, height);
        offscreenBottom = new Vector2(0, -height);
        center = Vector2.zero;

        rectTransform.anchoredPosition = offscreenTop;
    }

    public void Show(float duration, TweenCallback onComplete = null)
    {
        canvas.enabled = true;
        moveTween?.Kill();
        // Each Show restarts from the top, even if a Hide was half-way through.
        rectTransform.anchoredPosition = offscreenTop;

        moveTween = rectTransform
            .DOAnchorPos(center, duration)
            .SetEase(Ease.Linear)
            .SetUpdate(true)
            .OnComplete(onComplete);
    }

    public void Hide(float duration, TweenCallback onComplete = null)
    {
        moveTween?.Kill();
        // Hide snaps to the centre first, so it always wipes one full height downward.
        rectTransform.anchoredPosition = center;

        moveTween = rectTransform
            .DOAnchorPos(offscreenBottom, duration)
            .SetEase(Ease.Linear)
            .SetUpdate(true)
            .OnComplete(() =>
            {
                // The canvas is disabled before the caller's callback runs.
                canvas.enabled = false;
                onComplete?.Invoke();
            });
    }

    public void SetState(bool state)
    {
        canvas.enabled = state;
    }
}
