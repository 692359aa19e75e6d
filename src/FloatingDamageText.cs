/*
 * Shows one pooled damage number. ShowDamage places the text at a jittered world position, resets
 * its scale and rotation, and activates it. A DOTween sequence then pops it up and enlarges it,
 * then shrinks, tilts and lifts it a little more, waits, and finally deactivates it and hands it
 * back to FloatingTextPool. The scale read in Awake is the base for every phase, and the object
 * stays inactive until it is shown.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class FloatingDamageText : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI floatingText;

    [Header("Animation")]
    [SerializeField] private float delay;
    [SerializeField] private float animTime = 0.3f;
    [SerializeField] private float disableDelay = 0.3f;
    [SerializeField] private float scaleMultiplier = 1.5f;
    [SerializeField] private Ease easing = Ease.OutBack;

    [Header("World Offsets (in meters)")]
    [SerializeField] private float randomOffsetX = 0.3f;
    [SerializeField] private float randomOffsetY = 0.1f;
    [SerializeField] private float moveUpDistance = 1f;

    [Header("Second Phase (shrink & rotate)")]
    [SerializeField] private float secondPhaseTime = 0.2f;
    [SerializeField] private float targetScaleMultiplier = 0.8f;
    [SerializeField] private float maxRotationAngle = 15f;
    [SerializeField] private float additionalUpDistance = 0.5f;

    private Vector3 defaultScale;
    private RectTransform rectTransform;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        defaultScale = rectTransform.localScale;
        gameObject.SetActive(false);
    }

    public void ShowDamage(int damage, Vector3 worldPosition, Camera camera = null)
    {
        // A damage of 25 is shown as "-25".
        floatingText.text = $"-{damage}";

        // The jitter applies only to world X and Y; Z keeps the value passed in.
        float offsetX = Random.Range(-randomOffsetX, randomOffsetX);
        float offsetY = Random.Range(-randomOffsetY, randomOffsetY);
        Vector3 spawnPosition = worldPosition + new Vector3(offsetX, offsetY, 0);

        rectTransform.position = spawnPosition;
        rectTransform.localScale = defaultScale;
        rectTransform.localRotation = Quaternion.identity;
        gameObject.SetActive(true);

        rectTransform.DOKill();

        Sequence seq = DOTween.Sequence();

        seq.AppendInterval(delay);

        // In the first phase, with a default scale of 1 and a multiplier of 1.5, the text grows to
        // 1.5 while rising moveUpDistance above the spawn point.
        seq.Append(rectTransform.DOScale(defaultScale * scaleMultiplier, animTime).SetEase(easing));
        seq.Join(rectTransform.DOMoveY(spawnPosition.y + moveUpDistance, animTime).SetEase(easing));

        Vector3 targetScale = defaultScale * targetScaleMultiplier;
        // The tilt is a random Z angle between minus and plus maxRotationAngle, chosen once per
        // show.
        Vector3 targetRotation = new Vector3(0, 0, Random.Range(-maxRotationAngle, maxRotationAngle));
        seq.Append(rectTransform.DOScale(targetScale, secondPhaseTime).SetEase(Ease.InQuad));
        seq.Join(rectTransform.DOLocalRotate(targetRotation, secondPhaseTime).SetEase(Ease.InQuad));
        // SetRelative makes this rise add to wherever the first phase left Y, not move to an
        // absolute height.
        seq.Join(rectTransform.DOMoveY(additionalUpDistance, secondPhaseTime).SetRelative().SetEase(Ease.InQuad));

        seq.AppendInterval(disableDelay);
        // After the final wait the instance goes back to the pool, which deactivates it as well.
        seq.OnComplete(() =>
        {
            gameObject.SetActive(false);
            FloatingTextPool.Instance?.Return(this);
        });
    }
}
