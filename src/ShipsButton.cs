/*
 * Opens the ships window, instantiating it under HangarUI on first use and reactivating it after
 * that.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipsButton : MonoBehaviour
{

    public Transform    HangarUI;
    public Button       ShipsWindowButton;
    public GameObject   ShipsWindowPrefab;
    GameObject          ShipsWnd;
    // Use this for initialization
    void Start ()
    {
        ShipsWindowButton.onClick.AddListener(OnClick);
	}

    void OnClick()
    {
        // This check is also true for a destroyed window, so a new one is created in that case.
        if(!ShipsWnd)
        {
            ShipsWnd = Instantiate<GameObject>(ShipsWindowPrefab, HangarUI);               
        }
        ShipsWnd.SetActive(true);
    }
}
