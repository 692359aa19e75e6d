/*
 * Runs a one-time menu tutorial. A dark overlay uses a shader hole to cut out a highlight over
 * each step's target, and each left click advances to the next step until the list runs out.
 * Finishing or skipping stores a PlayerPrefs flag that stops Begin on later runs. Separately, a
 * start panel waits for its Continue button and then runs a callback given by the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class TutorialController : MonoBehaviour
{
    [System.Serializable]
    public class TutorialStep
    {
        public GameObject highlightTarget;
        public string instructionText;
    }

    [Header("Menu Tutorial Steps")]
    [SerializeField] private List<TutorialStep> steps;

    [Header("Menu Tutorial UI")]
    [SerializeField] private GameObject darkPanel;
    [SerializeField] private Image highlightImage;
    [SerializeField] private TextMeshProUGUI instructionText;
    [SerializeField] private Material holeMaterial;

    [Header("Start Panel (for Tutorial Level)")]
    [SerializeField] private GameObject startPanel;       // 인스펙터에서 연결
    [SerializeField] private Button continueButton;

    private int currentStepIndex = 0;
    private bool tutorialActive = false;
    /// <summary>
    /// The property ID is looked up once and reused for every SetVector on the hole material.
    /// </summary>
    private int holeRectPropID = Shader.PropertyToID("_HoleRect");

    // 튜토리얼 완료 후 실행할 콜백 (튜토리얼 레벨에서만 사용)
    private System.Action onStartCallback;

    /// <summary>
    /// All tutorial UI starts hidden; Begin and ShowStartPanel turn the pieces on.
    /// </summary>
    private void Awake()
    {
        if (darkPanel != null)
            darkPanel.SetActive(false);

        if (highlightImage != null)
            highlightImage.gameObject.SetActive(false);

        if (instructionText != null)
            instructionText.gameObject.SetActive(false);

        if (startPanel != null)
            startPanel.SetActive(false);

        if (continueButton != null)
            continueButton.onClick.AddListener(OnContinueClicked);
    }

    public void Begin()
    {
        // Skips the tutorial when the completion flag is set, when the settings are missing, or
        // when the settings disable the tutorial.
        if (PlayerPrefs.GetInt("TutorialCompleted", 0) == 1 || GameInitializer.Settings == null || !GameInitializer.Settings.enableTutorial)
            return;

        darkPanel.GetComponent<Image>().material = holeMaterial;

        tutorialActive = true;
        darkPanel.SetActive(true);
        highlightImage.gameObject.SetActive(true);
        instructionText.gameObject.SetActive(true);
        currentStepIndex = 0;
        // With an empty step list, ShowStep(0) completes the tutorial at once.
        ShowStep(0);
    }

    /// <summary>
    /// 시작 패널을 보여주고 Continue로 콜백 실행 (튜토리얼 레벨)
    /// </summary>
    public void ShowStartPanel(System.Action onStart)
    {
        onStartCallback = onStart;
        if (startPanel != null)
            startPanel.SetActive(true);
    }

    private void OnContinueClicked()
    {
        if (startPanel != null)
            startPanel.SetActive(false);

        // Runs the callback that ShowStartPanel stored.
        onStartCallback?.Invoke();
    }

    private void Update()
    {
        if (!tutorialActive) return;

        // A left click anywhere advances the tutorial, not only a click on the highlighted target.
        if (Input.GetMouseButtonDown(0))
        {
            NextStep();
        }
    }

    private void ShowStep(int index)
    {
        if (index >= steps.Count)
        {
            CompleteTutorial();
            return;
        }

        TutorialStep step = steps[index];
        instructionText.text = step.instructionText;

        // A step with no target, or whose target has no RectTransform, keeps the previous step's
        // highlight position and size.
        if (step.highlightTarget != null)
        {
            RectTransform rect = step.highlightTarget.GetComponent<RectTransform>();
            if (rect != null)
            {
                highlightImage.rectTransform.position = rect.position;
                // The highlight is 20 units wider and taller than its target.
                highlightImage.rectTransform.sizeDelta = rect.sizeDelta + new Vector2(20, 20);
            }
        }

        // The hole must be recomputed after the highlight moves, or the shader would still cut the
        // old rectangle.
        UpdateHoleRect();
    }

    private void UpdateHoleRect()
    {
        if (holeMaterial == null) return;
        Canvas canvas = darkPanel.GetComponentInParent<Canvas>();
        if (canvas == null) return;

        RectTransform holeRect = highlightImage.rectTransform;
        Vector3[] corners = new Vector3[4];
        // Corners 0 and 2 are the highlight's bottom-left and top-right. For example, screen
        // points (100,200) and (300,260) give center (200,230) and size (200,60).
        holeRect.GetWorldCorners(corners);
        // A Screen Space Overlay canvas has no worldCamera, and with a null camera the conversion
        // treats world positions as screen positions.
        Vector2 bottomLeft = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[0]);
        Vector2 topRight = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[2]);

        Vector2 center = (bottomLeft + topRight) * 0.5f;
        Vector2 size = topRight - bottomLeft;

        holeMaterial.SetVector(holeRectPropID, new Vector4(center.x, center.y, size.x, size.y));
    }

    private void NextStep()
    {
        currentStepIndex++;
        ShowStep(currentStepIndex);
    }

    private void CompleteTutorial()
    {
        tutorialActive = false;
        PlayerPrefs.SetInt("TutorialCompleted", 1);
        // Saving here keeps the completion flag even if the app stops before Unity saves it on its
        // own.
        PlayerPrefs.Save();

        darkPanel.SetActive(false);
        highlightImage.gameObject.SetActive(false);
        instructionText.gameObject.SetActive(false);
    }

    public void SkipTutorial()
    {
        // Skipping takes the same path as finishing, so a skipped tutorial is also never shown
        // again.
        CompleteTutorial();
    }

    private void OnDestroy()
    {
        // Removes the listener that Awake added.
        if (continueButton != null)
            continueButton.onClick.RemoveListener(OnContinueClicked);
    }
}
