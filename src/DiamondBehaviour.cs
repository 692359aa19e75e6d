/*
 * Handles one collectible diamond. A Player-tagged trigger or an outside Pick call flies it to the
 * player, adds one diamond to the level reward tally, plays a sound and returns it to DiamondPool,
 * or deactivates it when no pool exists. Setup chooses between a diamond that can be collected at
 * once and a thrown one that arcs to a point and only opens for pickup after landing plus a delay.
 * canPickup, isPicked and the trigger's enabled flag are kept in step, and ResetState restores all
 * three for reuse.
 */
using UnityEngine;
using DG.Tweening;

public class DiamondBehaviour : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Animator animator;
    [SerializeField] private Collider pickupTrigger;

    [SerializeField] private bool canPickup = true;

    [SerializeField] private float MOVE_TO_PLAYER_DURATION = 0.3f;
    [SerializeField] private float PICKUP_DELAY_AFTER_LANDING = 0.5f;
    [SerializeField] private float THROW_HEIGHT = 1.5f;
    [SerializeField] private float THROW_DURATION = 0.4f;

    private bool isPicked = false;
    private Transform playerTransform;
    private Tween currentTween;

    private void Awake()
    {
        if (pickupTrigger == null)
            pickupTrigger = GetComponent<Collider>();

        isPicked = false;
        // Mirrors the serialized canPickup, so a scene-placed diamond with it off cannot trigger
        // until Setup enables it.
        pickupTrigger.enabled = canPickup;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!canPickup) return;
        if (isPicked) return;

        if (other.CompareTag("Player"))
        {
            playerTransform = other.transform;
            Pick();
        }
    }

    public void Setup(bool thrown, Vector3 targetPosition = default)
    {
        if (thrown)
        {
            // Pickup stays off through the whole jump; with the defaults it reopens 0.4 s of
            // flight plus 0.5 s after landing, 0.9 s after the throw.
            canPickup = false;
            pickupTrigger.enabled = false;
            Throw(targetPosition);
        }
        else
        {
            canPickup = true;
            pickupTrigger.enabled = true;
        }
    }

    private void Throw(Vector3 targetPosition)
    {
        currentTween?.Kill();

        currentTween = transform.
            DOJump(targetPosition, THROW_HEIGHT, 1, THROW_DURATION)
            .SetEase(Ease.OutQuad)
            .OnComplete(() =>
            {
                DOVirtual.DelayedCall(PICKUP_DELAY_AFTER_LANDING, () =>
                {
                    canPickup = true;
                    pickupTrigger.enabled = true;
                });
            });
    }

    public void Pick()
    {
        if (isPicked) return;

        // Set before the tween starts, so further trigger calls during the flight are ignored.
        isPicked = true;
        canPickup = false;
        pickupTrigger.enabled = false;

        currentTween?.Kill();

        if (playerTransform != null)
        {
            // The player's position is read once here, so the diamond flies to where the player
            // stood and does not track later movement.
            currentTween = transform.DOMove(playerTransform.position, MOVE_TO_PLAYER_DURATION)
                .SetEase(Ease.InBack)
                .OnComplete(() =>
                {
                    ApplyPickupEffect();
                    DisableObject();
                });
        }
        else
        {
            // With no known player, as when Pick is called directly, the reward is granted at
            // once.
            ApplyPickupEffect();
            DisableObject();
        }
    }

    protected virtual void ApplyPickupEffect()
    {
        LevelRewardTracker.Instance?.AddDiamond(1);
        SoundManager.Instance?.PlaySFX(SoundManager.SFXType.PickupDiamond);
    }

    private void DisableObject()
    {
        if (DiamondPool.Instance != null)
        {
            DiamondPool.Instance.ReturnToPool(this);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void ResetState()
    {
        isPicked = false;
        canPickup = true;
        pickupTrigger.enabled = true;
        currentTween?.Kill();
        playerTransform = null;

        if (animator != null)
        {
            animator.Rebind();
        }
    }
}
