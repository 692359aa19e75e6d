/*
 * A DiamondBehaviour pickup that, when collected, raises move speed and shortens the mining
 * interval by set percentages for a fixed time. The pre-buff values live in static fields, so all
 * potions share a single buff. A second potion taken during a buff restarts the timer and
 * recomputes from the same originals instead of stacking. CancelBuffs restores those values and
 * clears them; the DOTween delayed call runs it, as do LevelManager's restart and menu paths.
 */
using UnityEngine;
using DG.Tweening;

public class MagicPotionBehaviour : DiamondBehaviour
{
    [Header("Potion Settings")]
    [SerializeField] private float speedBonusPercent = 20f;
    [SerializeField] private float miningSpeedBonusPercent = 20f;
    [SerializeField] private float duration = 10f;

    private static Tween activeBuffTimer;
    private static float originalMoveSpeed;
    private static float originalMiningInterval;

    protected override void ApplyPickupEffect()
    {
        SoundManager.Instance?.PlaySFX(SoundManager.SFXType.PickupPotion);

        GnomeMovement movement = FindObjectOfType<GnomeMovement>();
        PlayerMiningStats miningStats = PlayerMiningStats.Instance;

        if (movement == null && miningStats == null)
        {
            Debug.LogWarning("Potion cannot find player components");
            return;
        }

        // Originals are captured only when no buff is running, so a speed of 5 with 20% gives 6,
        // and a second potion still gives 6, not 7.2.
        if (activeBuffTimer == null || !activeBuffTimer.IsActive())
        {
            originalMoveSpeed = movement != null ? movement.MoveSpeed : 5f;
            originalMiningInterval = miningStats != null
                ? miningStats.MiningInterval
                : 0.3f; 
        }

        if (movement != null)
        {
            float newSpeed = originalMoveSpeed * (1f + speedBonusPercent / 100f);
            movement.SetMoveSpeed(newSpeed);
        }

        if (miningStats != null)
        {
            // An interval of 0.3 with 20% gives 0.24, so mining happens more often.
            float newInterval = originalMiningInterval * (1f - miningSpeedBonusPercent / 100f);
            miningStats.SetMiningInterval(newInterval);
        }

        // The old delayed call is killed so that only the newest potion's timer ends the buff.
        activeBuffTimer?.Kill();
        activeBuffTimer = DOVirtual.DelayedCall(duration, () =>
        {
            CancelBuffs();
        });
    }

    public static void CancelBuffs()
    {
        activeBuffTimer?.Kill();
        activeBuffTimer = null;

        GnomeMovement movement = FindObjectOfType<GnomeMovement>();
        PlayerMiningStats miningStats = PlayerMiningStats.Instance;

        // A zero original means nothing was captured since the last cancel, so the current values
        // are left alone.
        if (movement != null && originalMoveSpeed > 0)
        {
            movement.SetMoveSpeed(originalMoveSpeed);
        }

        if (miningStats != null && originalMiningInterval > 0)
        {
            miningStats.SetMiningInterval(originalMiningInterval);
        }

        // Restored once: a later cancel must not undo an upgrade bought after this buff.
        originalMoveSpeed = 0f;
        originalMiningInterval = 0f;
    }
}
