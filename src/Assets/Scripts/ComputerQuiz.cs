/*
 * Runs a three-step identification quiz on a computer screen for a given VirusData. It asks for
 * the color, then whether the virus pulses, then its shape, each on its own page of buttons. The
 * arrow keys move a selection border over the buttons, and Space presses the highlighted button,
 * whose handler compares the answer with the virus's fields. A correct answer flashes the border
 * green and moves to the next page, while a wrong one flashes it red and stays. The shared
 * isFreezed flag blocks input during either flash, and no key does anything until StartQuiz has
 * set up the first page.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ComputerQuiz : MonoBehaviour
{
    [Header("Standby Obrazovka")]
    public GameObject standbyScreen;

    [Header("UI Prvky Hry")]
    public GameObject gameUI; // Tady je složka UI_Overlay
    public Image scanImage;
    public TextMeshProUGUI questionText;
    public RectTransform selectionBorder;

    [Header("Stránky")]
    public GameObject pageColors;
    public GameObject pagePulsating;
    public GameObject pageShape;
    public GameObject pageFinal;

    [Header("Seznamy Tlačítek")]
    public System.Collections.Generic.List<Button> buttonsColors;
    public System.Collections.Generic.List<Button> buttonsPulsating;
    public System.Collections.Generic.List<Button> buttonsShape;

    [Header("Barvy Rámečku")]
    public Color colorNormal = Color.yellow;
    public Color colorSuccess = Color.green;
    public Color colorWrong = Color.red;

    [Header("Manuální Velikost Rámečku")]
    public Vector2 sizeColors = new Vector2(100, 100);
    public Vector2 sizePulsating = new Vector2(200, 50);
    public Vector2 sizeShape = new Vector2(200, 50);

    private VirusData currentVirus;
    /// <summary>
    /// Button list of the page now shown, read by every Input method. It stays null until the first
    /// page is set up, which keeps Update and the Input methods idle before StartQuiz.
    /// </summary>
    private System.Collections.Generic.List<Button> currentActiveList;
    private int currentIndex = 0;
    /// <summary>
    /// Buttons per row on the current page, used as the step for up and down moves. It is 3 on the
    /// color page and 1 on the other two, where up and down then move one button at a time like
    /// left and right.
    /// </summary>
    private int columnsCount = 1;
    private Vector2 currentActiveSize;

    private Image borderImage;
    private bool isFreezed = false;

    void Start()
    {
        if (selectionBorder != null) borderImage = selectionBorder.GetComponent<Image>();
        ResetToStandby();
    }

    public void ResetToStandby()
    {
        if (standbyScreen != null) standbyScreen.SetActive(true);
        if (gameUI != null) gameUI.SetActive(false);
        
        // These three pages are used without a null check here and in SetupPage, so they must be
        // assigned; only pageFinal is optional.
        pageColors.SetActive(false);
        pagePulsating.SetActive(false);
        pageShape.SetActive(false);
        if (pageFinal != null) pageFinal.SetActive(false);
    }

    public void StartQuiz(VirusData virus)
    {
        currentVirus = virus;

        if (standbyScreen != null) standbyScreen.SetActive(false);
        if (gameUI != null) gameUI.SetActive(true);

        // With no sprite on the virus, the image from the previous scan stays on screen.
        if (virus.virusSprite != null)
        {
            scanImage.sprite = virus.virusSprite;
            scanImage.preserveAspect = true;
        }

        selectionBorder.gameObject.SetActive(true);
        SetBorderColor(colorNormal);
        if (pageFinal != null) pageFinal.SetActive(false);

        GoToColors();
    }

    void Update()
    {
        // Keys are ignored before a page exists, during a feedback flash, while the game UI is
        // hidden and once the final page is shown.
        if (!gameObject.activeSelf || currentActiveList == null || isFreezed) return;
        if (gameUI != null && !gameUI.activeSelf) return;
        if (pageFinal != null && pageFinal.activeSelf) return;

        if (Input.GetKeyDown(KeyCode.RightArrow)) InputRight();
        else if (Input.GetKeyDown(KeyCode.LeftArrow)) InputLeft();
        else if (Input.GetKeyDown(KeyCode.DownArrow)) InputDown();
        else if (Input.GetKeyDown(KeyCode.UpArrow)) InputUp();
        else if (Input.GetKeyDown(KeyCode.Space)) InputConfirm();
    }

    public void InputRight()
    {
        if (currentActiveList == null || isFreezed) return;
        // Left and right walk the list linearly, so on the 3-column color page Right from index 2
        // goes to index 3 at the start of the next row. The selection does not wrap past either
        // end.
        if (currentIndex < currentActiveList.Count - 1) { currentIndex++; UpdateSelectionVisual(); }
    }

    public void InputLeft()
    {
        if (currentActiveList == null || isFreezed) return;
        if (currentIndex > 0) { currentIndex--; UpdateSelectionVisual(); }
    }

    public void InputDown()
    {
        if (currentActiveList == null || isFreezed) return;
        // Moves one row down only if that index exists: with 3 columns and 5 buttons, index 1 goes
        // to 4, but index 3 stays because 6 is past the end.
        if (currentIndex + columnsCount < currentActiveList.Count) { currentIndex += columnsCount; UpdateSelectionVisual(); }
    }

    public void InputUp()
    {
        if (currentActiveList == null || isFreezed) return;
        if (currentIndex - columnsCount >= 0) { currentIndex -= columnsCount; UpdateSelectionVisual(); }
    }

    public void InputConfirm()
    {
        if (currentActiveList == null || isFreezed) return;
        // Invokes the button's onClick listeners, so Space and a mouse click on that button take
        // the same path.
        currentActiveList[currentIndex].onClick.Invoke();
    }

    private void UpdateSelectionVisual()
    {
        if (currentActiveList != null && currentActiveList.Count > currentIndex)
        {
            Button targetBtn = currentActiveList[currentIndex];
            if (targetBtn != null)
            {
                selectionBorder.position = targetBtn.transform.position;
                // The border size comes from the per-page size field, not from the button, so it
                // has to be set in the Inspector to fit each page.
                selectionBorder.sizeDelta = currentActiveSize;
            }
        }
    }

    private void SetBorderColor(Color c)
    {
        if (borderImage != null) borderImage.color = c;
    }

    /// <summary>
    /// Freezes input for 0.5 s while the border shows red, then restores it, leaving the player on
    /// the same page to try again.
    /// </summary>
    private System.Collections.IEnumerator ShowWrongFeedback()
    {
        isFreezed = true;
        SetBorderColor(colorWrong);
        yield return new WaitForSeconds(0.5f);
        SetBorderColor(colorNormal);
        isFreezed = false;
    }

    /// <summary>
    /// The next page is opened only after the freeze flag is cleared, so its setup runs with input
    /// already live.
    /// </summary>
    private System.Collections.IEnumerator ShowSuccessFeedback(System.Action nextPhaseMethod)
    {
        isFreezed = true;
        SetBorderColor(colorSuccess);
        yield return new WaitForSeconds(0.3f);
        SetBorderColor(colorNormal);
        isFreezed = false;
        nextPhaseMethod();
    }

    private void GoToColors()
    {
        currentActiveSize = sizeColors;
        SetupPage("WHAT COLOR IS IT?", pageColors, buttonsColors, 3);
    }

    private void GoToPulsating()
    {
        currentActiveSize = sizePulsating;
        SetupPage("IS IT PULSATING?", pagePulsating, buttonsPulsating, 1);
    }

    private void GoToShape()
    {
        currentActiveSize = sizeShape;
        SetupPage("WHAT SHAPE IS IT?", pageShape, buttonsShape, 1);
    }

    /// <summary>
    /// Hides every page, shows the requested one, sets the navigation list and column count, and
    /// resets the selection to the first button.
    /// </summary>
    private void SetupPage(string question, GameObject pageObj, System.Collections.Generic.List<Button> buttons, int cols)
    {
        pageColors.SetActive(false);
        pagePulsating.SetActive(false);
        pageShape.SetActive(false);
        if (pageFinal != null) pageFinal.SetActive(false);

        pageObj.SetActive(true);
        questionText.text = question;
        currentActiveList = buttons;
        columnsCount = cols;
        currentIndex = 0;
        // The border is placed 0.02 s later rather than now, so it reads the button positions
        // after the page has been switched on.
        Invoke("UpdateSelectionVisual", 0.02f);
    }

    public void ButtonClicked_Color(string colorName)
    {
        if (isFreezed) return;
        // The button's string must equal the enum member name exactly, case included, because the
        // virus color is compared through ToString.
        if (colorName == currentVirus.color.ToString()) StartCoroutine(ShowSuccessFeedback(delegate { GoToPulsating(); }));
        else StartCoroutine(ShowWrongFeedback());
    }

    public void ButtonClicked_Pulsating(bool answer)
    {
        if (isFreezed) return;
        if (currentVirus.isPulsating == answer) StartCoroutine(ShowSuccessFeedback(delegate { GoToShape(); }));
        else StartCoroutine(ShowWrongFeedback());
    }

    public void ButtonClicked_Shape(string shapeName)
    {
        if (isFreezed) return;
        if (shapeName == currentVirus.shape.ToString()) StartCoroutine(ShowSuccessFeedback(delegate { QuizComplete(); }));
        else StartCoroutine(ShowWrongFeedback());
    }

    /// <summary>
    /// Ends the quiz by hiding the shape page and the border. When pageFinal is assigned, showing
    /// it also makes Update ignore all keys from then on.
    /// </summary>
    private void QuizComplete()
    {
        questionText.text = "ANALYSIS COMPLETE!\nSTART THE PROCEDURE";
        pageShape.SetActive(false);
        if (pageFinal != null) pageFinal.SetActive(true);
        selectionBorder.gameObject.SetActive(false);
        Debug.Log("HOTOVO! Procedure Start.");
    }
}
