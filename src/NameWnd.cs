/*
 * Lets the player edit the nickname and pick a callsign. The nickname field is read-only until the
 * change button is pressed. Confirming sends the new name to UserManager with the screen locked,
 * and NameChanged unlocks the screen and restores the old name on failure. Callsign picks are kept
 * locally in CurrentCallSign and sent only when CloseWnd runs, and only if they differ from
 * UserManager's value.
 */
using Assets.Scripts.UI.MessageBox;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NameWnd : MonoBehaviour
{
	[SerializeField] private InputField NicknameInput;
	[SerializeField] private Button ChangeNicknameBtn;
	[SerializeField] private Button ConfirmBtn;
	[SerializeField] private CallsignItem CallsignItemPrefab;
	[SerializeField] private Transform CallsignsRoot;
	private string NewName;
	private string OldName;
	private AudioSource UIAudioSource;
	/// <summary>
	/// The callsign id chosen in this window. CloseWnd compares it with UserManager's id to decide
	/// whether to send a change.
	/// </summary>
	private byte CurrentCallSign;
	/// <summary>
	/// One item per callsign id, used to move the selection highlight.
	/// </summary>
	private Dictionary<byte, CallsignItem> CallsignItemIntances = new Dictionary<byte, CallsignItem>();

	private void Awake()
	{
		UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
	}

	public void PlayUISound()
	{
		UIAudioSource.Play();
	}

	void Start()
	{
		NicknameInput.text = UserManager.GetInstance().GetName();
		NicknameInput.interactable = false;
		ChangeNicknameBtn.gameObject.SetActive(true);
		ConfirmBtn.gameObject.SetActive(false);
		ChangeNicknameBtn.onClick.AddListener(OnChangeNameBtnClicked);
		ConfirmBtn.onClick.AddListener(OnConfirmNameBtnClicked);

		// The item with id 255 is created first, ahead of the numbered callsigns. Whichever item
		// matches the current callsign id starts selected.
		CallsignItem instance1stItem = Instantiate(CallsignItemPrefab, CallsignsRoot);
		instance1stItem.SetCallsignData((byte)255, this);
		instance1stItem.SetSelectedState(UserManager.GetInstance().GetCallsignId() == (byte)255);
		CallsignItemIntances.Add((byte)255, instance1stItem);

		for (byte i = 0; i < GameEntryManager.GetInstance().GetCallsingsCount(); ++i)
		{
			CallsignItem instance = Instantiate(CallsignItemPrefab, CallsignsRoot);
			instance.SetCallsignData(i, this);
			instance.SetSelectedState(UserManager.GetInstance().GetCallsignId() == i);
			CallsignItemIntances.Add(i, instance);
		}
		CurrentCallSign = UserManager.GetInstance().GetCallsignId();
		// Removed again in OnDestroy.
		UserManager.GetInstance().OnNameChanged += NameChanged;
		UserManager.GetInstance().ResetIsNewNickNamesEvent();
	}

	public void CloseWnd()
	{
		PlayUISound();
		if (CurrentCallSign != UserManager.GetInstance().GetCallsignId())
		{
			UserManager.GetInstance().ChangeCallsign(CurrentCallSign);
		}
		gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		UserManager.GetInstance().OnNameChanged -= NameChanged;
	}

	private void OnChangeNameBtnClicked()
	{
		// Captured so an unchanged name can be skipped and a failed change can be reverted.
		OldName = NicknameInput.text;
		ChangeNicknameBtn.gameObject.SetActive(false);
		ConfirmBtn.gameObject.SetActive(true);
		NicknameInput.interactable = true;
		NicknameInput.Select();
	}

	private void OnConfirmNameBtnClicked()
	{
		Debug.Log("OnConfirmNameBtnClicked");
		NewName = NicknameInput.text;
		NicknameInput.interactable = false;
		ChangeNicknameBtn.gameObject.SetActive(true);
		ConfirmBtn.gameObject.SetActive(false);
		// The field and buttons return to read-only before any check, so an unchanged or empty
		// name simply ends editing.
		if(OldName == NewName)
		{
			return;
		}
		if(NewName.Length == 0)
		{
			UserManager.GetInstance().ShowMessage(string.Empty, LocalizationManager.GetInstance().GetText("CHANGE_NAME_STATUS_EMPTY"), false, false, true, string.Empty, string.Empty, string.Empty, null, null, null, "Hangar", true);
			return;
		}
		// Names longer than 20 characters are cut. A 25-character name keeps its first 20.
		if (NewName.Length > 20)
		{
			NewName = NewName.Substring(0, 20);
		}
		UserManager.GetInstance().LockScreen(true);
		UserManager.GetInstance().ChangeUserName(NewName);
	}

	private void NameChanged(QueryStatusCode status)
	{
		// The screen is unlocked for every status, matching the LockScreen call made before
		// ChangeUserName.
		UserManager.GetInstance().UnLockScreen();
		switch (status)
		{
			case QueryStatusCode.Ok:
				break;
			case QueryStatusCode.UniqueConstraintFail:
				UserManager.GetInstance().ShowMessage(string.Empty, LocalizationManager.GetInstance().GetText("CHANGE_NAME_STATUS_ALREADY_EXISTS"), false, false, true, string.Empty, string.Empty, string.Empty, null, null, null, "Hangar", true);
				// The field reverts to the name captured when editing began and is left editable.
				NicknameInput.text = OldName;
				NicknameInput.interactable = true;
				break;
			default:
				UserManager.GetInstance().ShowMessage(string.Empty, LocalizationManager.GetInstance().GetText("CHANGE_NAME_STATUS_FAIL"), false, false, true, string.Empty, string.Empty, string.Empty, null, null, null, "Hangar", true);
				NicknameInput.text = OldName;
				NicknameInput.interactable = true;
				break;
		}
	}

	/// <summary>
	/// Must run before CurrentCallSign is overwritten, because it uses the old value to deselect
	/// the previous item. Ids missing from the dictionary are skipped.
	/// </summary>
	private void UpdateSelectedCallsignItem(byte new_callsign_id)
	{
		if (CallsignItemIntances.ContainsKey(CurrentCallSign))
		{
			CallsignItemIntances[CurrentCallSign].SetSelectedState(false);
		}
		if (CallsignItemIntances.ContainsKey(new_callsign_id))
		{
			CallsignItemIntances[new_callsign_id].SetSelectedState(true);
		}
	}

	public void CallSignItemSelected(byte id)
	{
		UpdateSelectedCallsignItem(id);
		CurrentCallSign = id;
	}

}
