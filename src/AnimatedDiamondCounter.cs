/*
 * Shows an integer in a TextMeshPro label and either sets it at once or counts to a new value with
 * a DOTween tween. Both paths kill the running tween first, so only one count runs at a time. Each
 * tween step writes its rounded value back into currentDisplayed, and the next animation starts
 * from there.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class AnimatedDiamondCounter : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI counterText;
    [SerializeField] private float animationDuration = 0.3f;
    [SerializeField] private Ease ease = Ease.OutQuad;

    private int currentDisplayed;
    private Tween countTween;

    private void Awake()
    {
        if (counterText == null)
            counterText = GetComponent<TextMeshProUGUI>();

        currentDisplayed = 0;
        UpdateText();
    }

    /// <summary>Set displayed value without animation (used on initialization).</summary>
    public void SetImmediate(int amount)
    {
        countTween?.Kill();
        currentDisplayed = amount;
        UpdateText();
    }

    /// <summary>Animate from current displayed value to target.</summary>
    public void AnimateTo(int target)
    {
        countTween?.Kill();          // stop any existing animation
        // Returns after killing, so an equal target also stops a running count where it is.
        if (currentDisplayed == target)
            return;

        // The tween's float is rounded on each update: counting from 0 to 10, a value of 4.6 shows
        // as 5.
        countTween = DOTween.To(() => currentDisplayed,
                                x => { currentDisplayed = Mathf.RoundToInt(x); UpdateText(); },
                                target,
                                animationDuration)
                            .SetEase(ease);
    }

    private void UpdateText()
    {
        counterText.text = currentDisplayed.ToString();
    }
}
