using UnityEngine;
using UnityEngine.UI;

public class UserProfileWndScript : MonoBehaviour
{
	public Button CloseButton;

	// Use this for initialization
	void Start ()
	{
		CloseButton.onClick.AddListener (OnClickCloseSettings);
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}

	private void OnClickCloseSettings()
	{
		// The root object is destroyed so the whole profile window closes, not just this panel.
		Destroy (transform.root.gameObject);
	}
}
