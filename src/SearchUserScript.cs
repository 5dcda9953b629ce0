/*
 * Searches for a player by the text typed in and shows the result. A click subscribes UserFound
 * and asks UserManager to find the user. UserFound unsubscribes and, for a nonzero id, stores it
 * and requests short info. GetShortInfo then shows the result card once info for that id arrives,
 * so FoundUserId links the two steps. Disabling the object resets it to the info-text state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchUserScript : MonoBehaviour {
    
    public InputField               SearchInput;
    public Button                   SearchButton;
    public Text                     ErrorText;
    public Text                     InfoText;
    public PlayerShortInfoItem      PlayerShortInfoItemControl;
    RelationCode                    FoundUserRelation;
    /// <summary>
    /// This id filters the shared short-info event down to the searched user.
    /// </summary>
    int                             FoundUserId;

    // Use this for initialization
    void Start ()
    {
        ClearSearchResults();
        SearchButton.onClick.AddListener(OnSearchButtonClick);
    }

    void OnDestroy()
    {
        UserManager.GetInstance().OnFindUser -= UserFound;
        UserManager.GetInstance().OnGetShortInfo -= GetShortInfo;
    }
    void OnDisable()
    {
        ClearSearchResults();
    }

    void ClearSearchResults()
    {
        ErrorText.gameObject.SetActive(false);
        InfoText.gameObject.SetActive(true);
        PlayerShortInfoItemControl.gameObject.SetActive(false);
    }

    public void OnSearchButtonClick()
    {
        PlayerShortInfoItemControl.gameObject.SetActive(false);
        string find_string = SearchInput.text;

        // Empty input shows an error and sends no request.
        if(find_string.Length == 0)
        {
            ErrorText.gameObject.SetActive(true);
            InfoText.gameObject.SetActive(false);
            ErrorText.text = LocalizationManager.GetInstance().GetText("FIND_USER_INPUT");
            return;
        }

        UserManager.GetInstance().OnFindUser += UserFound;
        UserManager.GetInstance().FindUserAndStatus(find_string);
    }

    void UserFound(int FriendId, RelationCode code)
    {
        UserManager.GetInstance().OnFindUser -= UserFound;

        // An id of zero means no user matched.
        if (FriendId != 0)
        {
            FoundUserId = FriendId;
            UserManager.GetInstance().OnGetShortInfo += GetShortInfo;
            UserManager.GetInstance().GetUserShortInfo(FriendId);
            FoundUserRelation = code;
        }
        else
        {
            InfoText.gameObject.SetActive(false);
            ErrorText.gameObject.SetActive(true);
            ErrorText.text = LocalizationManager.GetInstance().GetText("SEARCH_RESULT_NOT_FOUND");
        }
    }

    void GetShortInfo(ShortUserInfo info)
    {
        // Replies for other users are ignored, and the handler stays attached until the matching
        // one arrives.
        if (FoundUserId == info.Id)
        {
            // ErrorText also carries the success heading, swapped in for the info text.
            ErrorText.gameObject.SetActive(true);
            ErrorText.text = LocalizationManager.GetInstance().GetText("SEARCH_RESULT");
            InfoText.gameObject.SetActive(false);
            UserManager.GetInstance().OnGetShortInfo -= GetShortInfo;
            PlayerShortInfoItemControl.gameObject.SetActive(true);
            PlayerShortInfoItemControl.SetShortInfo(info, true, true, false);
        }
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
