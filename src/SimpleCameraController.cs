/*
 * Switches between a menu camera and a gameplay Cinemachine camera by priority, with the higher
 * one live. It also drives an internal follow target that sits a set distance ahead of the gnome
 * along its facing. SetTarget snaps that target onto a new gnome and switches to gameplay, and
 * LateUpdate then moves it each frame. ShakeCamera raises the game camera's Perlin noise amplitude
 * and schedules a stop that returns it to zero.
 */
using Unity.Cinemachine;
using UnityEngine;

public class SimpleCameraController : MonoBehaviour
{
    public static SimpleCameraController Instance;

    [SerializeField] private CinemachineCamera menuCam;
    [SerializeField] private CinemachineCamera gameCam;
    [SerializeField] private Transform internalTarget;

    [Header("Target")]
    [SerializeField] private Transform gnomeTransform;

    [Header("Forward Shift")]
    [SerializeField] private float forwardDistance = 2f;
    [SerializeField] private float forwardSmoothTime = 0.2f;

    private Vector3 currentForwardOffset = Vector3.zero;

    private void Awake()
    {
        // Assigned without a duplicate check, so the last controller to wake becomes Instance.
        Instance = this;

        if (gameCam != null)
        {
            gameCam.Follow = internalTarget;
            gameCam.LookAt = internalTarget;
        }

        SwitchToMenu();
    }

    [ContextMenu("Switch to Menu")]
    public void SwitchToMenu()
    {
        if (menuCam != null)
            menuCam.Priority = 100;

        if (gameCam != null)
            gameCam.Priority = 0;
    }

    [ContextMenu("Switch to Game")]
    public void SwitchToGame()
    {
        if (gnomeTransform == null)
        {
            Debug.LogWarning("Gnome not assigned. Camera will follow internalTarget at its current position.");
        }

        if (menuCam != null)
            menuCam.Priority = 0;

        if (gameCam != null)
            gameCam.Priority = 100;
    }

    [ContextMenu("Toggle Camera (Menu/Game)")]
    public void ToggleCamera()
    {
        // Any priority above zero counts as the game view being live.
        if (gameCam != null && gameCam.Priority > 0)
        {
            SwitchToMenu();
        }
        else
        {
            SwitchToGame();
        }
    }
    
    public void SetTarget(Transform gnomeTransform)
    {
        this.gnomeTransform = gnomeTransform;

        // Snapping first keeps the camera from sliding over from wherever the internal target was
        // left.
        internalTarget.position = gnomeTransform.position;
        internalTarget.rotation = gnomeTransform.rotation;

        SwitchToGame();
    }

    private void LateUpdate()
    {
        if (gnomeTransform == null) return;

        Vector3 desiredOffset = gnomeTransform.forward * forwardDistance;
        // The Lerp factor is deltaTime / smoothTime: at 0.02 s frames and 0.2 s, it closes 10% of
        // the gap each frame, and frames longer than smoothTime jump straight to the offset
        // because Lerp clamps to 1. With forwardDistance 2, the target settles 2 units ahead of
        // the gnome.
        currentForwardOffset = Vector3.Lerp(currentForwardOffset, desiredOffset, Time.deltaTime / forwardSmoothTime);

        internalTarget.position = gnomeTransform.position + currentForwardOffset;
    }

    // ================= CAMERA SHAKE =================

    public void ShakeCamera(float amplitude, float duration)
    {
        var noise = gameCam.GetComponent<CinemachineBasicMultiChannelPerlin>();

        if (noise == null)
        {
            // Added on demand, so shaking also works on a camera set up without noise.
            noise = gameCam.gameObject.AddComponent<CinemachineBasicMultiChannelPerlin>();
        }

        noise.AmplitudeGain = amplitude;
        // A new shake replaces the stop an earlier one scheduled, so that stop cannot cut it short.
        CancelInvoke(nameof(StopShake));
        Invoke(nameof(StopShake), duration);
    }

    private void StopShake()
    {
        var noise = gameCam.GetComponent<CinemachineBasicMultiChannelPerlin>();
        if (noise != null)
        {
            noise.AmplitudeGain = 0f;
        }
    }
}
