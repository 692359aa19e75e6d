/*
 * Drives a held pickaxe in two ways. Each LateUpdate copies the left and right hand holder
 * transforms onto the IK targets, so the hands follow the tool. Each mine hit plays a DOTween
 * swing sequence on the pickaxe's own local transform. The swing splits one mining interval into
 * wind-up, a swing with a forward thrust, and recovery, and between wind-up and swing it asks the
 * parent GnomeGraphics to start the body's mine animation. The rest pose captured in Start is the
 * base every swing rotates from and returns to.
 */
using UnityEngine;
using DG.Tweening;

public class BasePickaxeBehavior : MonoBehaviour
{
    [Header("Hand Holders")]
    [SerializeField] private Transform leftHandHolder;
    [SerializeField] private Transform rightHandHolder;

    [Header("IK Targets")]
    [SerializeField] private Transform rightHandTarget;
    [SerializeField] private Transform leftHandTarget;

    [Header("Swing Angles")]
    [SerializeField] private float windUpAngleX = -40f;
    [SerializeField] private float windUpAngleY = -20f;
    [SerializeField] private float windUpAngleZ = 0f;

    [SerializeField] private float swingAngleX = 60f;
    [SerializeField] private float swingAngleY = 20f;
    [SerializeField] private float swingAngleZ = 0f;

    [Header("Swing Timing")]
    [SerializeField] private float windUpRatio = 0.25f;
    [SerializeField] private float swingRatio = 0.35f;
    [SerializeField] private float recoveryRatio = 0.4f;

    [Header("Swing Easing")]
    [SerializeField] private Ease windUpEase = Ease.InBack;
    [SerializeField] private Ease swingEase = Ease.OutBack;
    [SerializeField] private Ease returnEase = Ease.InOutQuad;

    [Header("Thrust (forward movement)")]
    [SerializeField] private float thrustDistance = 0.15f;
    [SerializeField] private Ease thrustEase = Ease.OutQuad;
    [SerializeField] private Ease returnThrustEase = Ease.InQuad;
    [Tooltip("Локальная ось, вдоль которой кирка выдвигается. Обычно Z (0,0,1)")]
    [SerializeField] private Vector3 thrustAxis = new Vector3(0, 0, 1);

    [Header("Upgrade")]
    [SerializeField] private Vector3 upgradeParticleOffset;
    [SerializeField] private float upgradeParticleSize = 1f;

    private GnomeGraphics gnomeGraphics;
    private Sequence swingSequence;
    private Quaternion defaultRotation;
    private Vector3 defaultLocalPosition;

    private void Start()
    {
        gnomeGraphics = GetComponentInParent<GnomeGraphics>();
        // The rest pose is read once, so a local pose changed later is not picked up by swings.
        defaultRotation = transform.localRotation;
        defaultLocalPosition = transform.localPosition;
    }

    private void LateUpdate()
    {
        UpdateHandRig();
    }

    private void UpdateHandRig()
    {
        // Each hand is copied on its own and skipped when either end is unassigned; world position
        // and rotation are copied, not local ones.
        if (leftHandHolder != null && leftHandTarget != null)
        {
            leftHandTarget.position = leftHandHolder.position;
            leftHandTarget.rotation = leftHandHolder.rotation;
        }

        if (rightHandHolder != null && rightHandTarget != null)
        {
            rightHandTarget.position = rightHandHolder.position;
            rightHandTarget.rotation = rightHandHolder.rotation;
        }
    }

    public void OnMineHit()
    {
        PlaySwingAnimation();
    }

    private void PlaySwingAnimation()
    {
        // A missing mining-stats singleton falls back to a 0.3 s cycle.
        float cycleTime = PlayerMiningStats.Instance != null
            ? PlayerMiningStats.Instance.MiningInterval
            : 0.3f;

        float windUpTime = cycleTime * windUpRatio;
        float swingTime = cycleTime * swingRatio;
        float recoveryTime = cycleTime * recoveryRatio;

        // Killing the previous sequence lets a new hit restart the swing from wherever the pickaxe
        // is now, instead of two sequences driving the same transform.
        swingSequence?.Kill();

        // The offset is multiplied on the right, so it rotates the pickaxe within its rest
        // orientation.
        Quaternion windUpRotation = defaultRotation * Quaternion.Euler(windUpAngleX, windUpAngleY, windUpAngleZ);
        Quaternion swingRotation = defaultRotation * Quaternion.Euler(swingAngleX, swingAngleY, swingAngleZ);

        // The offset is added straight to the local position, so the axis is in the parent's space
        // and is not turned by the rest rotation; the defaults give the rest position plus 0.15 on
        // Z.
        Vector3 thrustPosition = defaultLocalPosition + thrustAxis.normalized * thrustDistance;

        swingSequence = DOTween.Sequence();

        swingSequence.Append(
            transform.DOLocalRotateQuaternion(windUpRotation, windUpTime)
                .SetEase(windUpEase)
        );

        // The callback fires once, after the wind-up finishes and before the swing starts; with no
        // GnomeGraphics parent the pickaxe still swings.
        swingSequence.AppendCallback(() =>
        {
            gnomeGraphics?.PlayMineAnimation();
        });

        swingSequence.Append(
            transform.DOLocalRotateQuaternion(swingRotation, swingTime)
                .SetEase(swingEase)
        );
        // The thrust is joined to the swing, so the pickaxe moves forward and rotates at the same
        // time, for the same duration.
        swingSequence.Join(
            transform.DOLocalMove(thrustPosition, swingTime).SetEase(thrustEase)
        );

        swingSequence.Append(
            transform.DOLocalRotateQuaternion(defaultRotation, recoveryTime)
                .SetEase(returnEase)
        );
        // Rotation and position both return to the rest pose over the recovery time.
        swingSequence.Join(
            transform.DOLocalMove(defaultLocalPosition, recoveryTime).SetEase(returnThrustEase)
        );

        swingSequence.Play();
    }

    public void PlayUpgradeParticle()
    {
    }

    public void PlayBounceAnimation()
    {
        // The scale is snapped to 0.6 and eased back to exactly one with overshoot, whatever the
        // scale was before.
        transform.localScale = Vector3.one * 0.6f;
        transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(transform.position + upgradeParticleOffset, Vector3.one * upgradeParticleSize);
    }
}
