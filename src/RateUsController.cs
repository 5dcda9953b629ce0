/*
 * Shows a rate prompt only when UserManager says one is due, and otherwise destroys itself in
 * Start. Showing the prompt resets the battle counter. "Not now" just closes the prompt. Rate
 * turns off future prompts and opens the store page. Both paths remove the listeners and destroy
 * the object.
 */
using UnityEngine;
using UnityEngine.UI;
public class RateUsController : MonoBehaviour
{

    public Transform        RatePanel;
    public Button           RateBtn;
    public Button           NotNow;

	// Use this for initialization
	void Start ()
    {
        if(!UserManager.GetInstance().Need2ShowRate())
        {
            Destroy(gameObject);
            return;
        }
        RatePanel.gameObject.SetActive(true);
        RateBtn.onClick.AddListener(OnRateBtnClick);
        NotNow.onClick.AddListener(OnNotNow);
        UserManager.GetInstance().ResetBattleCountAfterRate();
	}

    void CloseWnd()
    {
        RateBtn.onClick.RemoveListener(OnRateBtnClick);
        NotNow.onClick.RemoveListener(OnNotNow);
        Destroy(gameObject);
    }

    void OnNotNow()
    {
        CloseWnd();
    }

    void OnRateBtnClick()
    {
        // Future prompts are disabled before the store page opens.
        UserManager.GetInstance().DisableRateWnd();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
        CloseWnd();
    }

}
