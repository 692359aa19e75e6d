/*
 * Slides a panel between closed and open anchored positions, and isOpen records the last direction
 * so Toggle and OnButtonClick can flip it. The GameObject is switched on before sliding in and
 * switched off only when the slide-out finishes.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Управляет панелью с DOTween анимацией.
/// Вешать на кнопку + ссылка на перетаскиваемую панель.
/// </summary>
public class PanelToggleButton : MonoBehaviour
{
    [Header("Target Panel")]
    [SerializeField] private RectTransform panelRectTransform;
    [SerializeField] private GameObject panelGameObject;

    [Header("Animation")]
    [SerializeField] private float duration = 0.3f;
    [SerializeField] private Ease openEase = Ease.OutCubic;
    [SerializeField] private Ease closeEase = Ease.InCubic;

    [Header("Positions")]
    [SerializeField] private Vector2 openedPosition = Vector2.zero;
    [SerializeField] private Vector2 closedPosition = new Vector2(-350f, 0);

    private bool isOpen = false;

    private void Awake()
    {
        // Панель скрыта при старте
        if (panelGameObject != null)
            panelGameObject.SetActive(false);

        if (panelRectTransform != null)
            panelRectTransform.anchoredPosition = closedPosition;
    }

    public void Toggle()
    {
        if (isOpen)
            Close();
        else
            Open();
    }

    public void Open()
    {
        // Включаем GameObject ПЕРЕД анимацией
        if (panelGameObject != null)
            panelGameObject.SetActive(true);

        // Killing any running tween lets a click mid-slide reverse it, and snapping to
        // closedPosition makes every open start from the fully closed spot.
        panelRectTransform.DOKill();
        panelRectTransform.anchoredPosition = closedPosition;
        panelRectTransform.DOAnchorPos(openedPosition, duration)
            .SetEase(openEase);

        isOpen = true;
    }

    public void Close()
    {
        // The slide-out starts from the current position; because a plain DOKill from a later Open
        // does not fire OnComplete, an interrupted close never hides the panel.
        panelRectTransform.DOKill();
        panelRectTransform.DOAnchorPos(closedPosition, duration)
            .SetEase(closeEase)
            .OnComplete(() =>
            {
                if (panelGameObject != null)
                    panelGameObject.SetActive(false);
            });

        // isOpen flips when the tween starts, not when it ends.
        isOpen = false;
    }

    // Для вызова из Button.onClick
    public void OnButtonClick()
    {
        Toggle();
    }
}
