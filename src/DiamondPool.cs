/*
 * Keeps one persistent stock of inactive diamonds. Awake fills it with poolSize copies, Get hands
 * out an active, reset diamond, and ReturnToPool takes it back inactive and reset. When the queue
 * is empty, Get instantiates another, and that one joins the queue on return, so the stock grows
 * to peak demand.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiamondPool : MonoBehaviour
{
    public static DiamondPool Instance { get; private set; }

    [SerializeField] private DiamondBehaviour diamondPrefab;
    [SerializeField] private int poolSize = 10;

    private Queue<DiamondBehaviour> pool = new Queue<DiamondBehaviour>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            InitializePool();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void InitializePool()
    {
        for (int i = 0; i < poolSize; i++)
        {
            CreateAndEnqueue();
        }
    }

    private DiamondBehaviour CreateAndEnqueue()
    {
        DiamondBehaviour diamond = Instantiate(diamondPrefab, transform);
        diamond.gameObject.SetActive(false);
        diamond.ResetState();
        pool.Enqueue(diamond);
        return diamond;
    }

    public DiamondBehaviour Get()
    {
        while (pool.Count > 0)
        {
            DiamondBehaviour diamond = pool.Dequeue();
            // Destroyed entries compare equal to null in Unity, so they are dropped here instead
            // of reused.
            if (diamond != null && diamond.gameObject != null)
            {
                diamond.gameObject.SetActive(true);
                // A diamond from Get is collectable right away; a caller that wants a thrown one
                // calls Setup(true, target) afterwards.
                diamond.ResetState();
                return diamond;
            }
        }

        DiamondBehaviour newDiamond = Instantiate(diamondPrefab, transform);
        newDiamond.gameObject.SetActive(true);
        newDiamond.ResetState();
        return newDiamond;
    }

    public void ReturnToPool(DiamondBehaviour diamond)
    {
        diamond.gameObject.SetActive(false);
        diamond.ResetState();
        pool.Enqueue(diamond);
    }
}
