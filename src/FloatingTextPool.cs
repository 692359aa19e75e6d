/*
 * Keeps a persistent singleton queue of inactive FloatingDamageText instances, created up front as
 * children of the pool object. Get hands out a queued instance, or builds a new one when the queue
 * is empty, so the pool grows instead of failing. Return deactivates an instance and queues it
 * again, and FloatingDamageText calls it itself when its animation ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloatingTextPool : MonoBehaviour
{
    public static FloatingTextPool Instance { get; private set; }

    [SerializeField] private FloatingDamageText prefab;
    [SerializeField] private int poolSize = 10;

    private Queue<FloatingDamageText> pool = new Queue<FloatingDamageText>();
    private bool isInitialized;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        // The pool survives scene loads, and so do its pooled children.
        DontDestroyOnLoad(gameObject);

        if (prefab == null)
        {
            Debug.LogError("FloatingTextPool: prefab is null!", this);
            return;
        }

        if (prefab.GetComponent<FloatingTextPool>() != null)
        {
            Debug.LogError("Префаб FloatingDamageText содержит FloatingTextPool! Это вызовет рекурсию. Уберите компонент из префаба.", prefab);
            return;
        }

        InitializePool();
        isInitialized = true;
    }

    private void InitializePool()
    {
        for (int i = 0; i < poolSize; i++)
        {
            CreateAndEnqueue();
        }
    }

    private FloatingDamageText CreateAndEnqueue()
    {
        FloatingDamageText instance = Instantiate(prefab, transform);
        instance.gameObject.SetActive(false);
        pool.Enqueue(instance);
        return instance;
    }

    public FloatingDamageText Get()
    {
        if (pool.Count > 0)
        {
            return pool.Dequeue();
        }

        // A new instance goes through the same create-and-enqueue path, so it is parented to the
        // pool and inactive before it is handed out.
        CreateAndEnqueue();
        return pool.Dequeue();
    }

    /// <summary>
    /// Returned instances go to the back of the queue, so they are reused in first-in, first-out
    /// order.
    /// </summary>
    public void Return(FloatingDamageText instance)
    {
        instance.gameObject.SetActive(false);
        pool.Enqueue(instance);
    }
}
