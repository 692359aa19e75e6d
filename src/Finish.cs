/*
 * When a Player-tagged collider enters this trigger, it raises its event and notifies the
 * LevelManager singleton.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
    public event System.Action OnPlayerReachedFinish;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            OnPlayerReachedFinish?.Invoke();
            LevelManager.Instance?.OnFinishReached();
        }
    }
}
