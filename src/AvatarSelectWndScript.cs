/*
 * Avatar picker window that lists either default or bonus avatars in a scroll view, lets the user
 * highlight one, and saves the choice only when closed. Start copies both avatar lists and the
 * current avatar ID from UserManager, then FillAvatarInstances builds the visible list; the two
 * tab handlers switch the list type and rebuild. Rows are recycled: a rebuild detaches old rows
 * into AvatarsCache and reuses them before instantiating new prefabs. SelectAvatar only moves the
 * highlight through AvatarItemIntances, which is keyed by avatar ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarSelectWndScript : MonoBehaviour
{
    public GameObject              AvatarItemPrefab;
    public ScrollRect              ContentScrollRect;
    public Transform               ScrollContent;
    public Button                  CloseBtn;
    public GameObject              NewAvatarsIcon;

    /// <summary>
    /// Detached, inactive rows waiting for reuse; they have no parent, so destroying the window
    /// does not destroy them, which is why OnDestroy does it.
    /// </summary>
    private List<Transform>                      AvatarsCache = new List<Transform>();
    private byte                                 CurrentAvatar;            //Текущий аватар пользователя
    private Dictionary<byte, AvatarWndItemScript> AvatarItemIntances;        //Ссылки на инстансы элементов списка аватаров
    private List<AvatarResourceDescription>      DefaultAvatarsList;       //Список дефолтных аватаров которые есть в игре
    private List<AvatarResourceDescription>      BonusAvatarsList;
    private AudioSource                          UIAudioSource;
    private AvatarType                           CurrentAvatarsType;

    private void Awake()
    {
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }

    public void PlayUISound()
    {
        UIAudioSource.Play();
    }

    // Start is called before the first frame update
    private void Start()
    {
        CurrentAvatar        = UserManager.GetInstance().GetMyAvatarID();
        AvatarItemIntances   = new Dictionary<byte, AvatarWndItemScript>();
        DefaultAvatarsList   = new List<AvatarResourceDescription>(UserManager.GetInstance().GetPreloadedDefaultAvatars());
        BonusAvatarsList     = new List<AvatarResourceDescription>(UserManager.GetInstance().GetPreloadedBonusAvatars());
        CloseBtn.onClick.AddListener(CloseWnd);
        // The badge shows if either a new-avatar or a new-nickname event is pending. Only opening
        // the bonus tab clears it, and that resets only the avatar event.
        NewAvatarsIcon.SetActive(UserManager.GetInstance().GetIsNewAvatarEvent() || UserManager.GetInstance().GetIsNewNicknameEvent());
        // Builds the list for whatever CurrentAvatarsType holds at this point, its default enum
        // value, so no tab handler needs to run first.
        FillAvatarInstances();
    }

    //На кнопку дефолтных аватаров
    public void ShowDefaultAvatars()
    {
        if (CurrentAvatarsType!=AvatarType.Default)
        {
            CurrentAvatarsType = AvatarType.Default;
            FillAvatarInstances();
        }
    }

    //На кнопку с кастомными аватарами
    public void ShowCustomAvatars()
    {
        if (CurrentAvatarsType != AvatarType.Bonus)
        {
            UserManager.GetInstance().ResetIsNewAvatarEvent();
            NewAvatarsIcon.SetActive(false);
            CurrentAvatarsType = AvatarType.Bonus;
            FillAvatarInstances();
        }
    }

    //Заполняет скроллилку элементами из массива
    private void FillAvatarInstances()
    {
        List<AvatarResourceDescription> avatars_to_show;
        if (CurrentAvatarsType == AvatarType.Default)
        {
            avatars_to_show = DefaultAvatarsList;
        }     
        else if (CurrentAvatarsType == AvatarType.Bonus)
        {
            avatars_to_show = BonusAvatarsList;
        }      
        else
        {
            avatars_to_show = new List<AvatarResourceDescription>();
        }
        
        // Every current row is hidden and cached before DetachChildren, so each one can be reused
        // below.
        for (int i = 0; i<ScrollContent.childCount;++i)
        {
            var child = ScrollContent.GetChild(i);
            child.gameObject.SetActive(false);
            AvatarsCache.Add(child);
        }
        ScrollContent.DetachChildren();
        AvatarItemIntances.Clear();
        
        foreach (var avatar in avatars_to_show)
        {
            AvatarWndItemScript item;
            
            // Takes the first cached row (the enumerator and RemoveAt(0) both refer to index 0),
            // then reparents and reactivates it. When the cache is empty, a new prefab is
            // instantiated instead.
            if (AvatarsCache.Count!=0)
            {
                var enumerator = AvatarsCache.GetEnumerator();
                enumerator.MoveNext();
                var child = enumerator.Current;
                child.SetParent(ScrollContent);
                child.gameObject.SetActive(true);
                item = child.GetComponent<AvatarWndItemScript>();
                AvatarsCache.RemoveAt(0);
            }
            else
            {
                var go = Instantiate(AvatarItemPrefab, ScrollContent);
                item = go.GetComponentInChildren<AvatarWndItemScript>();
            }
            item.SetInfo(avatar.ID, avatar.AvatarType, avatar.AvatarAvailableLevel, avatar.AvatarSprite, avatar.AchievementId, avatar.AchievementValue,avatar.ID == CurrentAvatar, avatar.ProductID);
            // Dictionary.Add throws if an avatar ID appears twice in one list.
            AvatarItemIntances.Add(avatar.ID, item);
        }
        // Resets scrolling to the top-left after the list changes.
        ContentScrollRect.normalizedPosition = new Vector2(0,1);
    }

    // Update is called once per frame
    private void Update()
    {
        
    }

    public void CloseWnd()
    {
        PlayUISound();
        // The selection is committed to UserManager only here; SelectAvatar alone never saves it.
        UserManager.GetInstance().SetNewAvatar(CurrentAvatar);
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        foreach (var t in AvatarsCache)
        {
            Destroy(t.gameObject);
        }
    }

    public void SelectAvatar(byte avatar_id)
    {
        PlayUISound();
        // Re-selecting the current avatar still plays the sound but changes nothing else.
        if (CurrentAvatar == avatar_id)
        {
            return;
        }
        // Either ID may be absent when its row belongs to the other tab, so each highlight change
        // is guarded; CurrentAvatar is updated regardless.
        if (AvatarItemIntances.ContainsKey(CurrentAvatar))
        {
            AvatarItemIntances[CurrentAvatar].SetSelectedState(false);
        }
        if (AvatarItemIntances.ContainsKey(avatar_id))
        {
            AvatarItemIntances[avatar_id].SetSelectedState(true);
        }
        CurrentAvatar = avatar_id;
    }
}
