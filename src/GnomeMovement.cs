using System;
using UnityEngine;

/// <summary>
/// Drives a CharacterController from the floating joystick each frame, ramping speed and turning
/// toward the input direction.
/// </summary>
public class GnomeMovement : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private FloatingJoystick joystick;
    [SerializeField] private CharacterController characterController;

    [Header("Movement Settings")]
    [SerializeField] private float moveSpeed = 5f;
    [SerializeField] private float acceleration = 10f;       // how fast speed ramps up
    [SerializeField] private float rotationSpeed = 10f;
    [SerializeField] private float deadZone = 0.1f;

    // ---------- Public API ----------
    /// <summary>Whether the gnome is currently moving.</summary>
    public bool IsMoving => isMoving;

    /// <summary>Current speed (may be less than max if accelerating).</summary>
    public float CurrentSpeed => currentSpeed;

    /// <summary>Maximum speed when joystick is fully pushed.</summary>
    public float MoveSpeed => moveSpeed;

    /// <summary>Acceleration value (units per second²).</summary>
    public float Acceleration => acceleration;

    /// <summary>Rotation speed (degrees per second).</summary>
    public float RotationSpeed => rotationSpeed;

    /// <summary>Speed as a percentage of max speed (0–1).</summary>
    public float SpeedPercent => moveSpeed > 0.01f ? currentSpeed / moveSpeed : 0f;

    /// <summary>Normalized direction the gnome is moving (zero when idle).</summary>
    public Vector3 MoveDirection => moveDirection;

    // ---------- Events ----------
    public event Action OnStartMoving;
    public event Action OnStopMoving;
    public event Action OnDied;

    // ---------- Internal state ----------
    private float currentSpeed;
    private Vector3 moveDirection;   // normalized direction (zero when idle)
    private bool isMoving;
    private Vector3 fallVelocity;    // builds up under gravity until the gnome stands on the ground

    private void Awake()
    {
        if (joystick == null)
            joystick = FindObjectOfType<FloatingJoystick>();

        if (characterController == null)
            characterController = GetComponent<CharacterController>();
    }

    private void Update()
    {
        if (joystick == null || characterController == null)
            return;

        // Only x and z are used for direction; any y in the joystick input still counts toward the
        // magnitude.
        Vector3 input = joystick.MovementInput;
        float inputMagnitude = input.magnitude;

        // Input at or below deadZone is treated as no input, so small joystick drift stops the
        // gnome.
        if (inputMagnitude > deadZone)
        {
            // ---- Moving ----
            moveDirection = new Vector3(input.x, 0f, input.z).normalized;

            // OnStartMoving fires once per transition from idle, not every frame while moving.
            if (!isMoving)
            {
                isMoving = true;
                OnStartMoving?.Invoke();
            }

            // Target speed depends on how far the joystick is pushed (0–1)
            float targetSpeed = moveSpeed * Mathf.Clamp01(inputMagnitude);

            // Smoothly accelerate / decelerate towards target speed
            currentSpeed = Mathf.MoveTowards(currentSpeed, targetSpeed, acceleration * Time.deltaTime);

            // Smoothly rotate towards movement direction
            if (moveDirection != Vector3.zero)
            {
                Quaternion targetRotation = Quaternion.LookRotation(moveDirection);
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
            }
        }
        else
        {
            // ---- Stopping ----
            moveDirection = Vector3.zero;
            if (isMoving)
            {
                isMoving = false;
                // Speed drops to zero at once when input is released, so there is no deceleration
                // ramp on stopping.
                currentSpeed = 0f;
                OnStopMoving?.Invoke();
            }
            else
            {
                currentSpeed = 0f; // already idle
            }
        }

        // ---- Move (gravity always applied) ----
        Vector3 finalVelocity = moveDirection * currentSpeed;
        // Gravity accumulates while airborne, so a fall speeds up, and starts again from rest on
        // the ground.
        if (characterController.isGrounded) fallVelocity = Vector3.zero;
        fallVelocity += Physics.gravity * Time.deltaTime;
        finalVelocity += fallVelocity;

        // Move takes a displacement, hence the second multiply by deltaTime.
        characterController.Move(finalVelocity * Time.deltaTime);
    }

    // ---------- Public modifiers (for upgrades) ----------
    public void SetMoveSpeed(float newSpeed) => moveSpeed = newSpeed;
    public void SetAcceleration(float newAcceleration) => acceleration = newAcceleration;
    public void SetRotationSpeed(float newRotationSpeed) => rotationSpeed = newRotationSpeed;

    /// <summary>Triggers the OnDied event and disables the gnome.</summary>
    public void Die()
    {
        OnDied?.Invoke();
        // Disabling stops Update, so the gnome freezes in place but the GameObject stays active.
        enabled = false;
    }
}
