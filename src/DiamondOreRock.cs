using UnityEngine;

public class DiamondOreRock : OreRock
{
    [Header("Diamond Drop")]
    [SerializeField] private int minDiamonds = 3;
    [SerializeField] private int maxDiamonds = 5;
    [SerializeField] private float spawnRadius = 1.5f;
    [SerializeField] private DiamondPool diamondPool;   // 인스펙터에서 할당 권장

    /// <summary>
    /// Diamonds are spawned before the base class deactivates the object, while its transform is
    /// still valid.
    /// </summary>
    protected override void BreakRock()
    {
        SpawnDiamonds();
        base.BreakRock();
    }

    private void SpawnDiamonds()
    {
        // DiamondPool 참조 확인
        if (DiamondPool.Instance == null && diamondPool == null)
        {
            Debug.LogWarning("DiamondPool not found! Diamonds won't spawn.");
            return;
        }

        // The inspector-assigned pool takes priority over the singleton.
        DiamondPool pool = diamondPool != null ? diamondPool : DiamondPool.Instance;
        int count = Random.Range(minDiamonds, maxDiamonds + 1);

        for (int i = 0; i < count; i++)
        {
            DiamondBehaviour diamond = pool.Get();
            // Thrown diamonds join the level, so a restart returns them to the pool and leaving the
            // level takes them with it.
            diamond.transform.SetParent(transform.parent);
            Vector3 offset = Random.insideUnitSphere * spawnRadius;
            // Flattening y keeps drops on the rock's ground plane; the radius then ranges from 0
            // to spawnRadius.
            offset.y = 0f;
            Vector3 targetPos = transform.position + offset;
            // Each diamond starts at the rock centre and is sent outward to targetPos by Setup.
            diamond.transform.position = transform.position;
            diamond.Setup(true, targetPos);
        }
    }
}
