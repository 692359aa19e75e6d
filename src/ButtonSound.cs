/*
 * Plays a sound when the button is clicked, and scales the button up while the pointer is over it
 * and back when it leaves. The scale saved in Start is the base for both tweens, and each new
 * tween kills the previous one, so enter and exit never fight over the scale.
 */
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Button))]
public class ButtonSound : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Sound")]
    [SerializeField] private SoundManager.SFXType clickSound = SoundManager.SFXType.ButtonClick;
    [SerializeField] private SoundManager.SFXType hoverSound = SoundManager.SFXType.ButtonClick;

    [Header("Hover Animation")]
    [SerializeField] private float hoverScale = 1.1f;
    [SerializeField] private float animationDuration = 0.15f;
    [SerializeField] private Ease ease = Ease.OutBack;

    private Vector3 originalScale;
    private Tween currentTween;

    private void Start()
    {
        originalScale = transform.localScale;

        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        SoundManager.Instance?.PlaySFX(clickSound);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        currentTween?.Kill();
        // SetUpdate(true) runs the tween on unscaled time, so hover still animates while
        // Time.timeScale is zero. With the default 1.1, a scale of 1 grows to 1.1.
        currentTween = transform.DOScale(originalScale * hoverScale, animationDuration)
                                .SetEase(ease)
                                .SetUpdate(true);

        // With the default settings both sounds are ButtonClick, so hovering makes no sound and
        // only the click plays.
        if (hoverSound != clickSound)
            SoundManager.Instance?.PlaySFX(hoverSound);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        currentTween?.Kill();
        currentTween = transform.DOScale(originalScale, animationDuration)
                                .SetEase(ease)
                                .SetUpdate(true);
    }

    private void OnDestroy()
    {
        // Kills the tween so it stops driving the transform once this component is destroyed.
        currentTween?.Kill();
    }
}
