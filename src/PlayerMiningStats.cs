using UnityEngine;

/// <summary>
/// Automatically mines the nearest live rock inside a forward cone, one hit every miningInterval
/// seconds.
/// </summary>
public class PlayerMiningStats : MonoBehaviour
{
    [Header("Mining Parameters")]
    [SerializeField] private int minDamage = 3;
    [SerializeField] private int maxDamage = 8;
    [SerializeField] private float miningInterval = 0.3f;   // seconds between hits
    [SerializeField] private LayerMask rockLayerMask;
    [SerializeField] private float miningRadius = 2f;        // 반지름
    [SerializeField] private float miningAngle = 60f;        // 콘 전체 각도(도)

    [Header("References")]
    [SerializeField] private GnomeMovement gnomeMovement;
    [SerializeField] private BasePickaxeBehavior pickaxe;

    /// <summary>
    /// A second instance destroys its whole GameObject, but Awake still runs to the end for it.
    /// </summary>
    public static PlayerMiningStats Instance { get; private set; }
    public int MinDamage => minDamage;
    public int MaxDamage => maxDamage;
    public float MiningInterval => miningInterval;
    public bool IsMining => currentRock != null;

    private OreRock currentRock;
    private Coroutine miningCoroutine;
    private Collider[] overlapResults = new Collider[20];

    // 플레이어 캐싱
    private Transform playerTransform;

    private void Awake()
    {
        // 싱글톤 설정
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);

        playerTransform = transform;

        if (gnomeMovement == null)
            gnomeMovement = GetComponent<GnomeMovement>();
        if (pickaxe == null)
            pickaxe = GetComponentInChildren<BasePickaxeBehavior>();
    }

    private void Update()
    {
        // Assumes LevelManager.Instance exists; a null instance throws here every frame.
        if (!LevelManager.Instance.IsGameActive) return;

        OreRock nearestRock = GetNearestRockInCone();

        // 바위 상태 변화 감지
        if (nearestRock != currentRock)
        {
            // Switching targets always stops the old coroutine and hides the old rock's progress
            // before starting on the new one.
            StopMining();
            if (nearestRock != null)
            {
                StartMining(nearestRock);
            }
        }
    }

    /// <summary>
    /// Returns the forward direction, preferring movement direction if moving.
    /// </summary>
    private Vector3 GetForwardDirection()
    {
        // The movement direction wins while moving, so the cone follows the joystick even before
        // rotation catches up.
        if (gnomeMovement != null && gnomeMovement.MoveDirection.sqrMagnitude > 0.01f)
        {
            return gnomeMovement.MoveDirection.normalized;
        }
        return playerTransform.forward;
    }

    /// <summary>
    /// 플레이어 전방 콘 내에서 가장 가까운 채굴 가능한 돌을 반환합니다.
    /// 조건: 거리 ≤ miningRadius, 각도 ≤ miningAngle/2, 레이어 마스크 포함.
    /// </summary>
    private OreRock GetNearestRockInCone()
    {
        Vector3 playerPos = playerTransform.position;
        Vector3 forward = GetForwardDirection();

        // Results are capped at the 20-slot buffer; colliders beyond that are silently ignored.
        int hitCount = Physics.OverlapSphereNonAlloc(
            playerPos,
            miningRadius,
            overlapResults,
            rockLayerMask,
            QueryTriggerInteraction.Collide);

        OreRock nearest = null;
        float bestDist = float.MaxValue;

        for (int i = 0; i < hitCount; i++)
        {
            OreRock rock = overlapResults[i].GetComponent<OreRock>();
            // Broken or disabled rocks are skipped so a dead rock is never reselected.
            if (rock == null || !rock.isActiveAndEnabled || rock.CurrentHealth <= 0)
                continue;

            // Distance is measured to the rock's pivot, not its collider surface, so a rock
            // touching the sphere can still fail the radius check.
            Vector3 toRock = rock.transform.position - playerPos;
            float dist = toRock.magnitude;

            // 거리 체크
            if (dist > miningRadius) continue;

            // 각도 체크 (전방 방향과 돌 방향 사이의 각도가 절반 각)
            float angle = Vector3.Angle(forward, toRock);
            // miningAngle is the full cone width; 60 gives 30 degrees either side of forward.
            if (angle > miningAngle * 0.5f) continue;

            // 최종 콘 내 바위 중 가장 가까운 것 선택
            if (dist < bestDist)
            {
                bestDist = dist;
                nearest = rock;
            }
        }

        return nearest;
    }

    private void StartMining(OreRock rock)
    {
        currentRock = rock;
        miningCoroutine = StartCoroutine(MiningRoutine());
        rock.ShowProgress();
    }

    private void StopMining()
    {
        if (miningCoroutine != null)
        {
            StopCoroutine(miningCoroutine);
            miningCoroutine = null;
        }

        if (currentRock != null)
        {
            currentRock.HideProgress();
            currentRock = null;
        }
    }

    private System.Collections.IEnumerator MiningRoutine()
    {
        while (currentRock != null && currentRock.CurrentHealth > 0)
        {
            // Random.Range with ints excludes the upper bound, so +1 makes maxDamage reachable: 3
            // and 8 yield 3–8.
            int damage = Random.Range(minDamage, maxDamage + 1);
            currentRock.TakeDamage(damage);          // ← damage spawn happens here too
            pickaxe?.OnMineHit();                    // 애니메이션 + 사운드

            // 체력 0 이하 → 돌 파괴
            if (currentRock.CurrentHealth <= 0)
            {
                // Clearing currentRock here lets the next Update see a change and pick a new
                // target.
                currentRock = null;
                yield break;
            }

            yield return new WaitForSeconds(miningInterval);
        }
    }

    // 업그레이드 시 호출할 메서드들
    public void UpgradeDamage(int newMin, int newMax)
    {
        minDamage = newMin;
        maxDamage = newMax;
    }

    public void UpgradeSpeed(float newInterval)
    {
        // Interval is floored at 0.05 s, at most 20 hits per second.
        miningInterval = Mathf.Max(0.05f, newInterval);
    }

    /// <summary>Sets the mining interval; the potion calls this to apply its buff and to undo it.</summary>
    public void SetMiningInterval(float newInterval)
    {
        miningInterval = Mathf.Max(0.05f, newInterval);
    }

    /// <summary>씬 이동 시 채굴 상태 초기화</summary>
    public void ResetState()
    {
        StopMining();
    }

    private void OnDisable()
    {
        StopMining();
    }

    // 디버그: 콘 모양 시각화 (선택 사항)
    private void OnDrawGizmosSelected()
    {
        if (playerTransform == null)
            playerTransform = transform;

        Gizmos.color = Color.yellow;
        Vector3 forward = GetForwardDirection();
        Vector3 origin = playerTransform.position;

        // 절반 각도 (라디안)
        float halfAngleRad = miningAngle * 0.5f * Mathf.Deg2Rad;

        // 콘 윤곽 그리기
        Vector3 perpendicular = Vector3.Cross(forward, Vector3.up).normalized;
        // Guards the degenerate case where forward is parallel to up and the first cross product
        // is zero.
        if (perpendicular.sqrMagnitude < 0.001f)
            perpendicular = Vector3.Cross(forward, Vector3.right).normalized;

        int segments = 20;
        for (int i = 0; i <= segments; i++)
        {
            float angleOffset = (-halfAngleRad + (2f * halfAngleRad) * i / segments) * Mathf.Rad2Deg; // -a/2 ~ +a/2
            Vector3 dir = Quaternion.AngleAxis(angleOffset, perpendicular) * forward;
            Gizmos.DrawRay(origin, dir * miningRadius);
        }
    }
}
