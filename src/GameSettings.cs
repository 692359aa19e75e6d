/*
 * Project-wide settings asset holding the game scene name, the input system choice, the target
 * frame rate and the tutorial switch, plus an editor action that marks the tutorial as not
 * completed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameSettings", menuName = "Game/Settings")]
public class GameSettings : ScriptableObject
{
    [ContextMenu("Reset Tutorial Progress")]
    private void ResetTutorialProgress()
    {
        PlayerPrefs.SetInt("TutorialCompleted", 0);
        PlayerPrefs.Save();
        Debug.Log("Tutorial progress has been reset.");
    }

    [Header("Scenes")]
    public string gameScene = "Game";

    [Header("Input")]
    public bool useNewInputSystem = true;

    [Header("Framerate")]
    public int targetFrameRate = 60;

    [Header("Tutorial")]
    public bool enableTutorial = true;
}
