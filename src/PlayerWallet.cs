using UnityEngine;

/// <summary>
/// The diamond balance on screen. GameManager holds the balance; the wallet shows it through its
/// counter and is the way claimed gems reach it.
/// </summary>
public class PlayerWallet : MonoBehaviour
{
    public static PlayerWallet Instance { get; private set; }

    [Header("UI")]
    [SerializeField] private AnimatedDiamondCounter counter;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // GameManager is initialized in the boot scene, before this scene is loaded.
        counter.SetImmediate(GameManager.Instance.Diamonds);
        GameManager.Instance.OnDiamondsChanged += counter.AnimateTo;
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.OnDiamondsChanged -= counter.AnimateTo;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void AddDiamonds(int amount)
    {
        GameManager.Instance.AddDiamonds(amount);
    }

    /// <summary>
    /// Sets the balance and shows it at once, without counting towards it.
    /// </summary>
    public void SetDiamonds(int amount)
    {
        GameManager.Instance.SetDiamonds(amount);
        counter.SetImmediate(amount);
    }
}
