/*
 * Feeds a gnome's movement state into its Animator and controls the weight of its animation rig.
 * Awake points the two-bone hand IK constraints at their targets and subscribes to the movement
 * component's start and stop events, which toggle the running flag; OnDestroy unsubscribes. Every
 * frame Update pushes the speed percent, a playback multiplier that grows with current speed, and
 * the move direction converted into the gnome's local space. Showing or hiding the pickaxe only
 * changes the rig weight, and PlayMineAnimation sends the Animator straight to the Mine state.
 */
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class GnomeGraphics : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Animator animator;
    [SerializeField] private GnomeMovement movement;

    [Header("Hands IK")]
    [SerializeField] private TwoBoneIKConstraint rightHandIK;
    [SerializeField] private TwoBoneIKConstraint leftHandIK;
    [SerializeField] private Rig mainRig;

    [Header("Pickaxe")]
    [SerializeField] private Transform pickaxeTransform;
    [SerializeField] private Transform rightHandTarget;
    [SerializeField] private Transform leftHandTarget;

    [Header("Animation Hashes")]
    private static readonly int MOVEX = Animator.StringToHash("MoveX");
    private static readonly int MOVEY = Animator.StringToHash("MoveY");
    private static readonly int IS_RUNNING = Animator.StringToHash("isRun");
    private static readonly int SPEED = Animator.StringToHash("Speed");
    private static readonly int ANIM_MULTIPLIER = Animator.StringToHash("AnimMultiplier");
    private static readonly int MINE_STATE_HASH = Animator.StringToHash("Mine");

    public TwoBoneIKConstraint RightHandIK => rightHandIK;
    public TwoBoneIKConstraint LeftHandIK => leftHandIK;
    public Animator Animator => animator;

    public Vector3 LeftHandExtraRotation => Vector3.zero;
    public Vector3 RightHandExtraRotation => Vector3.zero;

    private float baseMoveSpeed;

    private void Awake()
    {
        // Each IK target is set only when both the constraint and its target are assigned.
        if (rightHandIK != null && rightHandTarget != null)
            rightHandIK.data.target = rightHandTarget;

        if (leftHandIK != null && leftHandTarget != null)
            leftHandIK.data.target = leftHandTarget;

        movement.OnStartMoving += HandleStartMoving;
        movement.OnStopMoving += HandleStopMoving;
    }

    private void Start()
    {
        // The base speed is read once here, so the animation multiplier measures current speed
        // against the starting speed.
        baseMoveSpeed = movement.MoveSpeed;
        SetRigWeight(1f);
        StopMovementAnimation();
    }

    private void Update()
    {
        animator.SetFloat(SPEED, movement.SpeedPercent);

        // At base speed the ratio is 1 and the multiplier is 1.5; standing still gives 1.0 and
        // double speed gives 2.0.
        float speedRatio = movement.CurrentSpeed / baseMoveSpeed;
        animator.SetFloat(ANIM_MULTIPLIER, 1f + speedRatio * 0.5f);

        Vector3 moveDir = movement.MoveDirection;
        // A squared length of 0.01 means a speed of about 0.1, below which the gnome counts as
        // still. The direction is turned by the gnome's rotation only, and its local X and Z feed
        // MoveX and MoveY.
        if (moveDir.sqrMagnitude > 0.01f)
        {
            Vector3 localMoveDir = transform.InverseTransformDirection(moveDir);
            animator.SetFloat(MOVEX, localMoveDir.x);
            animator.SetFloat(MOVEY, localMoveDir.z);
        }
        else
        {
            animator.SetFloat(MOVEX, 0f);
            animator.SetFloat(MOVEY, 0f);
        }
    }

    private void HandleStartMoving()
    {
        animator.SetBool(IS_RUNNING, true);
    }

    private void HandleStopMoving()
    {
        // The direction values are zeroed right away, so the blend does not wait for the next
        // Update.
        animator.SetBool(IS_RUNNING, false);
        animator.SetFloat(MOVEX, 0f);
        animator.SetFloat(MOVEY, 0f);
    }

    public void SetRigWeight(float weight)
    {
        // When no rig is assigned, the weight change is ignored.
        if (mainRig != null)
            mainRig.weight = weight;
    }

    public void ShowPickaxe()
    {
        SetRigWeight(1f);
    }

    public void HidePickaxe()
    {
        SetRigWeight(0f);
    }

    public void PlayMineAnimation()
    {
        animator.Play(MINE_STATE_HASH);
    }

    /// <summary>
    /// Puts every movement parameter back to idle values, with a playback multiplier of 1.
    /// </summary>
    private void StopMovementAnimation()
    {
        animator.SetFloat(SPEED, 0f);
        animator.SetBool(IS_RUNNING, false);
        animator.SetFloat(MOVEX, 0f);
        animator.SetFloat(MOVEY, 0f);
        animator.SetFloat(ANIM_MULTIPLIER, 1f);
    }

    private void OnDestroy()
    {
        movement.OnStartMoving -= HandleStartMoving;
        movement.OnStopMoving -= HandleStopMoving;
    }
}
