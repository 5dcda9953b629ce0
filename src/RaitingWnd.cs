/*
 * Builds the leaderboard screen. UpdateLeaderBoard runs at Start and again whenever UserManager
 * signals new data. It destroys the rows instantiated earlier and fills three fixed top slots with
 * positions 1 to 3. It then instantiates one row for each remaining entry in position order and
 * scrolls to the local player's row. Instance holds the window that last ran Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RaitingWnd : MonoBehaviour
{
    [SerializeField] ScrollRect scroll;
    [SerializeField] RaitingItem RaitingItemPrefab;
    [SerializeField] RaitingItem Top1;
    [SerializeField] RaitingItem Top2;
    [SerializeField] RaitingItem Top3;
    [SerializeField] Transform RaitingPanel;
    AudioSource UIAudioSource;

    /// <summary>
    /// Holds only the rows created for positions above 3; the three top slots are reused instead.
    /// </summary>
    List<RaitingItem> RaitingInsances = new List<RaitingItem>();
    static RaitingWnd Instance;
    public static RaitingWnd GetInstance()
    {
        return Instance;
    }

    void Awake()
    {
        Instance = this;
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }

    // Use this for initialization
    void Start ()
    {
        UpdateLeaderBoard();
        UserManager.GetInstance().OnLeaderBoardDataUpdated += UpdateLeaderBoard;
	}

    public void PlayUISound()
    {
        UIAudioSource.Play();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void OnDestroy()
    {
        UserManager.GetInstance().OnLeaderBoardDataUpdated -= UpdateLeaderBoard;
    }

    void UpdateLeaderBoard ()
    {
        Debug.Log("UpdateLeaderBoard start");
        try
        {
        foreach (RaitingItem ri in RaitingInsances)
        {
            // The check skips rows that Unity has already destroyed.
            if (ri)
                Destroy(ri.gameObject);
        }
        List<LeaderBoardItem> list = UserManager.GetInstance().GetLeaderBoard();
  
        LeaderBoardItem Top1Item = list.Find((LeaderBoardItem item) =>
        {
            return item.Position == 1;
        });
        Top1.SetUser(Top1Item);

        LeaderBoardItem Top2Item = list.Find((LeaderBoardItem item) =>
        {
            return item.Position == 2;
        });
        Top2.SetUser(Top2Item);
        LeaderBoardItem Top3Item = list.Find((LeaderBoardItem item) =>
        {
            return item.Position == 3;
        });
        Top3.SetUser(Top3Item);

        List<LeaderBoardItem> others = list.FindAll((LeaderBoardItem item) =>
        {
            return item.Position > 3;
        });
        // Subtracting positions orders the rows ascending, for example 7, 4, 5 becomes 4, 5, 7.
        others.Sort((LeaderBoardItem left, LeaderBoardItem right) => { return left.Position - right.Position; });
        foreach(LeaderBoardItem item in others)
        {
            RaitingItem NewRitem = Instantiate(RaitingItemPrefab, RaitingPanel);
            RaitingInsances.Add(NewRitem);
            NewRitem.SetUser(item);
            if (item.UserId == UserManager.GetInstance().GetId())
            {
                    // The scroll runs as a coroutine on this window, and OnDisable stops it if the
                    // window is hidden mid-scroll.
                    StartCoroutine(Extentions.ScrollTo(scroll
                        , NewRitem.transform
                        , 0.05f)
                        );
            }
        }
        }
        catch(Exception ex)
        {
            // An exception is logged and ends the rebuild, leaving the rows built so far in place.
            Debug.LogException(ex);
        }
    }


}
