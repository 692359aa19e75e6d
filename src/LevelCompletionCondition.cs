/*
 * Reward condition that holds when WorldProgressManager exists and reports any of worlds 0 to 2 as
 * completed, with a fixed description string for display.
 */
using UnityEngine;

public class LevelCompletionCondition : MonoBehaviour, IRewardCondition
{
    public bool IsComplete()
    {
        // Проверяем пройден ли хотя бы один мир
        if (WorldProgressManager.Instance != null)
        {
            for (int i = 0; i < 3; i++)
            {
                if (WorldProgressManager.Instance.IsWorldCompleted(i))
                    return true;
            }
        }
        return false;
    }

    public string GetConditionDescription()
    {
        return "Пройдите хотя бы один мир";
    }
}
