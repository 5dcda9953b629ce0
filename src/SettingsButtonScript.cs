/*
 * Opens the settings window from a button. The first click instantiates the prefab under Canvas,
 * and later clicks reactivate that same instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsButtonScript : MonoBehaviour {

    public Button       SettingsButton;
    public GameObject   SettingsPrefab;
    public Transform    Canvas;
    GameObject          SettingsInstance;
    // Use this for initialization
    void Start ()
    {
        SettingsButton.onClick.AddListener(OnClickSettings);
    }

    void OnClickSettings()
    {
        // Unity's null comparison is also true once the instance has been destroyed, so a new
        // instance is created in that case.
        if(SettingsInstance == null)
        {
            SettingsInstance = Instantiate<GameObject>(SettingsPrefab, Canvas);
        }
        else
        {
            SettingsInstance.SetActive(true);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
