/*
 * A countdown driven by Update. StartTimer sets the time and starts it, and each frame subtracts
 * deltaTime and refreshes the label. On reaching zero it clamps to 0, stops and raises
 * OnTimeExpired once. The label stays hidden until a start and is hidden again by ResetTimer.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

public class LevelTimer : MonoBehaviour
{
    [SerializeField] private float startTime = 60f;
    private float currentTime;

    public event Action OnTimeExpired;

    public TextMeshProUGUI timerText;

    private bool isRunning = false;
    public float CurrentTime => currentTime;

    private void Awake()
    {
        if (timerText != null)
            timerText.gameObject.SetActive(false);
    }

    public void StartTimer(float customTime = -1f)
    {
        // Zero or a negative value falls back to startTime, so StartTimer(0) runs 60 seconds with
        // the default.
        currentTime = customTime > 0 ? customTime : startTime;
        isRunning = true;

        if (timerText != null)
            timerText.gameObject.SetActive(true);
    }

    public void Pause()
    {
        isRunning = false;
    }

    public void Resume()
    {
        isRunning = true;
    }

    public void ResetTimer()
    {
        currentTime = startTime;
        isRunning = false;
        // The label is written before it is hidden, so a later Show displays startTime instead of
        // an old value.
        UpdateDisplay();
        if (timerText != null) timerText.gameObject.SetActive(false);
    }

    public void Hide()
    {
        if (timerText != null)
            timerText.gameObject.SetActive(false);
    }

    public void Show()
    {
        if (timerText != null)
            timerText.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (!isRunning) return;

        currentTime -= Time.deltaTime;
        UpdateDisplay();

        // One frame can overshoot below zero, so the value is clamped, and isRunning is cleared
        // before the event so a handler may call StartTimer again.
        if (currentTime <= 0f)
        {
            currentTime = 0f;
            isRunning = false;
            OnTimeExpired?.Invoke();
        }
    }

    private void UpdateDisplay()
    {
        if (timerText == null) return;
        float displayTime = Mathf.Max(0, currentTime);
        // F1 with the invariant culture gives one decimal with a dot separator, so 12.34 shows as
        // 12.3 before the suffix.
        timerText.text = displayTime.ToString("F1", CultureInfo.InvariantCulture) + "с";
    }
}
