/*
 * Shows a button that opens a friends window and keeps a badge with the number of pending incoming
 * friend requests. The window is created under WindowCanvas from the prefab on the first click,
 * reused afterward, and set to Friends mode on every click. Update polls UserManager on a timer to
 * refresh the badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsButtonScript : MonoBehaviour
{
	public Transform WindowCanvas;
    public Button FriendsWindowButton;
	public FriendsWndController FriendsWindowPrefab;
	private FriendsWndController FriendsWndInstance;
    public GameObject IncomingFriendsCounter;
    private Text IncomFriendsCounterText;
    /// <summary>
    /// Seconds since the last badge refresh. It is reset after each refresh, so with
    /// UpdateCounterFrequency at 2 the count is polled about every two seconds, not every frame.
    /// </summary>
    private float TimePast = 0;
    private const float UpdateCounterFrequency = 2f;

    // Use this for initialization
    void Start ()
    {
        FriendsWindowButton.onClick.AddListener(OnClickFriendsWindow);
		// The Text is cached once, then the badge is hidden until a poll finds pending requests.
		IncomFriendsCounterText = IncomingFriendsCounter.GetComponentInChildren<Text>();
		IncomingFriendsCounter.SetActive(false);
    }

    private void OnClickFriendsWindow()
    {
		if (FriendsWndInstance == null)
		{
			FriendsWndInstance = Instantiate(FriendsWindowPrefab, WindowCanvas);
		}
            FriendsWndInstance.gameObject.SetActive(true);
			FriendsWndInstance.SetMode(FriendsWndController.WindowMode.Friends);
    }

    private void UpdateIncomingFriendsCounter()
    {
        // A null list and an empty list both hide the badge. Otherwise the badge shows the count,
        // so 3 pending requests display "3".
        if (UserManager.GetInstance().GetPendingInFriendsList() != null &&
            UserManager.GetInstance().GetPendingInFriendsList().Count > 0)
        {
            IncomingFriendsCounter.SetActive(true);
            IncomFriendsCounterText.text = UserManager.GetInstance().GetPendingInFriendsList().Count.ToString();
        }
        else
        {
            IncomingFriendsCounter.SetActive(false);
        }
    }
	// Update is called once per frame
	void Update () 
    {
        TimePast += Time.deltaTime;
        if(TimePast >= UpdateCounterFrequency)
        {
            UpdateIncomingFriendsCounter();
            TimePast = 0;
        }
	}
}
