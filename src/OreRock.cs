/*
 * Runs a rock's life: health refills on enable, and each hit lowers health and fills a progress
 * circle. A hit also spawns floating damage text, a shake, particles and a sound. At zero health
 * the rock breaks by deactivating itself. The miner shows and hides the circle through
 * ShowProgress and HideProgress. A subclass can add behaviour to the break through the virtual
 * BreakRock.
 */
using UnityEngine;
using DG.Tweening;

public class OreRock : MonoBehaviour
{
    // Static cache
    private static Camera cachedMainCamera;
    /// <summary>
    /// Both caches are static, so every rock shares them and whichever rock's Start runs first
    /// fills them; later rocks keep that camera even when their own mainCamera field differs.
    /// </summary>
    private static FloatingTextPool cachedPool;

    [Header("Health")]
    [SerializeField] private int maxHealth = 100;
    private int currentHealth;

    [Header("Progress Circle")]
    [SerializeField] private Transform fillCircleHolder;
    [SerializeField] private UnityEngine.UI.Image fillCircleImage;

    [Header("Damage Spawn Point")]
    [SerializeField] private Transform damageSpawnPoint;

    [Header("Camera")]
    [SerializeField] private Camera mainCamera;

    [Header("Shake")]
    [SerializeField] private float shakeDuration = 0.1f;
    [SerializeField] private float shakeStrength = 0.05f;
    [SerializeField] private int shakeVibrato = 10;
    [SerializeField] private float shakeRandomness = 90f;

    [Header("Hit Particles")]
    [SerializeField] private GameObject hitParticlePrefab;

    private Vector3 circleOriginalScale;
    private Tween shakeTween;
    // Public property
    public int CurrentHealth => currentHealth;

    /// <summary>
    /// Awake runs before OnEnable, so the circle's scale set in the editor is saved here before
    /// OnEnable shrinks it to zero.
    /// </summary>
    private void Awake()
    {
        if (fillCircleHolder != null)
            circleOriginalScale = fillCircleHolder.localScale;
    }

    private void OnEnable()
    {
        // Health refills each time the object is enabled, so a rock that BreakRock deactivated
        // starts whole when it is enabled again.
        currentHealth = maxHealth;
        if (fillCircleHolder != null)
            fillCircleHolder.localScale = Vector3.zero;
        if (fillCircleImage != null)
            fillCircleImage.fillAmount = 0f;
    }

    private void Start()
    {
        if (cachedMainCamera == null)
            cachedMainCamera = mainCamera != null ? mainCamera : Camera.main;
        if (cachedPool == null)
            cachedPool = FloatingTextPool.Instance != null ? FloatingTextPool.Instance : FindObjectOfType<FloatingTextPool>();
    }

    public void ShowProgress()
    {
        if (fillCircleHolder != null)
            fillCircleHolder.DOScale(circleOriginalScale, 0.2f).SetEase(Ease.OutCubic);
    }

    public void HideProgress()
    {
        if (fillCircleHolder != null)
            fillCircleHolder.DOScale(Vector3.zero, 0.2f).SetEase(Ease.OutCubic);
    }

    public void TakeDamage(int damage)
    {
        // A rock already at zero ignores further hits, so one life cannot break twice.
        if (currentHealth <= 0) return;
        currentHealth -= damage;
        if (currentHealth < 0) currentHealth = 0;

        // The fill shows damage dealt: with maxHealth 100 and 70 left it is 0.3, and 1 once
        // broken.
        if (fillCircleImage != null)
            fillCircleImage.fillAmount = 1f - (float)currentHealth / maxHealth;

        if (cachedPool != null && cachedMainCamera != null)
        {
            Vector3 spawnPos = damageSpawnPoint != null ? damageSpawnPoint.position : transform.position;
            FloatingDamageText damageText = cachedPool.Get();
            // The text shows the damage requested, not the smaller amount actually removed when
            // health clamps at zero.
            damageText.ShowDamage(damage, spawnPos, cachedMainCamera);
        }

        Shake();
        SpawnHitParticles();

        SoundManager.Instance?.PlaySFX(SoundManager.SFXType.RockHit);

        if (currentHealth <= 0)
        {
            BreakRock();
        }
    }

    /// <summary>Hit 시 DamageSpawnPoint 위치 근처에 파티클 생성</summary>
    private void SpawnHitParticles()
    {
        if (hitParticlePrefab == null) return;

        Vector3 spawnPos = damageSpawnPoint != null ? damageSpawnPoint.position : transform.position;
        // 약간의 랜덤 오프셋
        Vector3 offset = Random.insideUnitSphere * 0.2f;
        spawnPos += offset;

        GameObject particle = Instantiate(hitParticlePrefab, spawnPos, Quaternion.identity);
        // 2초 뒤에 자동 파괴 (파티클 지속 시간에 맞게 조절)
        Destroy(particle, 2f);
    }

    private void Shake()
    {
        // Killing the previous shake first keeps only one shake running at a time.
        shakeTween?.Kill();
        shakeTween = transform.DOShakePosition(shakeDuration, shakeStrength, shakeVibrato, shakeRandomness);
    }

    /// <summary>
    /// Virtual so a subclass can act before the rock is hidden. Deactivating the object ends this
    /// life until it is enabled again.
    /// </summary>
    protected virtual void BreakRock()
    {
        SoundManager.Instance?.PlaySFX(SoundManager.SFXType.RockBreak);
        HideProgress();
        gameObject.SetActive(false);
    }

    public void ResetHealth(int newHealth)
    {
        // Unlike TakeDamage this does no clamping, and the fill still divides by maxHealth: 50
        // health of 100 gives a fill of 0.5.
        currentHealth = newHealth;
        if (fillCircleImage != null)
            fillCircleImage.fillAmount = 1f - (float)currentHealth / maxHealth;
        if (fillCircleHolder != null)
            fillCircleHolder.localScale = Vector3.zero;
        shakeTween?.Kill();
    }
}
