/*
 * Ship shop tutorial stage that runs only when a WelcomeHint is found and active. It disables the
 * market buttons and the listed controls at start. After ShipHintDone it shows a hint and
 * highlights the back button, whose single click re-enables the controls, hides the hint and
 * reports completion to WelcomeHint.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FirstShip_Shop : MonoBehaviour {

    public Button Market;
    public Button Market2;
    public Selectable[] cotrols;
    public Button BackButton;
    public Transform BackBtnHighlight;

    WelcomeHint welcomeHint;

    /// <summary>
    /// FalconHint reads this to decide whether to run; it stays false when WelcomeHint is absent or
    /// inactive.
    /// </summary>
    public bool is_active = false;

    void Start()
    {
        welcomeHint = FindObjectOfType<WelcomeHint>();

        if (welcomeHint == null ||
            !welcomeHint.IsActive())
        {
            Debug.Log("FirstShip_Shop is not active");
            return;
        }

        is_active = true;

        Market.interactable = false;
        Market2.interactable = false;

        for (int i = 0; i < cotrols.Length; i++)
        {
            cotrols[i].interactable = false;
        }
    }

    public void ShipHintDone()
    {
        welcomeHint.HintWnd.ShowHint("HH_1_7", null);
        BackButton.onClick.AddListener(OnBackBtnClick);
        BackBtnHighlight.gameObject.SetActive(true);
        BackButton.interactable = true;
    }

    private void OnBackBtnClick()
    {
        BackButton.onClick.RemoveListener(OnBackBtnClick);

        for (int i = 0; i < cotrols.Length; i++)
        {
            cotrols[i].interactable = true;
        }

        BackBtnHighlight.gameObject.SetActive(false);
        welcomeHint.HintWnd.HideHint();
        welcomeHint.ShipShopHintsDone(true);
    }

    public HintWndMainScript GetHintController()
    {
        return welcomeHint.HintWnd;
    }
}
