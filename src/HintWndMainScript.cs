/*
 * Shows a localized hint panel with an optional button and puts it on top of its siblings two
 * frames later. ShowHint resets the pivot to the centre and returns itself, so callers chain or
 * follow it with SetHintPivot to place the panel. The button click also plays a UI sound from an
 * AudioSource found by tag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class HintWndMainScript : MonoBehaviour
{
    [SerializeField] RectTransform HintWnd;
    [SerializeField] Text HintText;
    [SerializeField] Button HintButton;
    Vector2 default_pivot = new Vector2(0.5f, 0.5f);

    AudioSource UIAudioSource;

    void Awake()
    {
        // An object tagged UIAudioSource must exist when Awake runs, or this line throws.
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }

    public void PlayUISound()
    {
        UIAudioSource.Play();
    }

    public HintWndMainScript ShowHint(string localization_id, UnityAction on_btn_click = null)
    {
        // The button shows only when a callback is given. Old listeners are removed so that
        // callbacks from earlier hints don't fire again.
        HintButton.gameObject.SetActive(on_btn_click != null);
        HintButton.onClick.RemoveAllListeners();
        if (on_btn_click != null)
        {
            HintButton.onClick.AddListener(on_btn_click);
        }

        // The sound is added after the callback, so it runs after the callback on each click.
        HintButton.onClick.AddListener(PlayUISound);

        HintText.text = LocalizationManager.GetInstance().GetText(localization_id);
        HintWnd.gameObject.SetActive(true);

        // The pivot and anchors go back to the centre so a pivot set for the last hint doesn't
        // carry over. Callers set their own pivot after this call.
        HintWnd.pivot = default_pivot;
        HintWnd.anchorMin = default_pivot;
        HintWnd.anchorMax = default_pivot;

        StartCoroutine(CoBringToFront());

        return this;
    }

    IEnumerator CoBringToFront()
    {
        // Waiting for two frame ends lets siblings that became active or were added in these
        // frames settle first. Setting this object as last sibling then draws it above them.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        transform.SetAsLastSibling();
    }

    public void SetHintPivot(Vector2 pivot)
    {
        // Pivot and anchors get the same point, pinning the panel to that spot on its parent. For
        // example, (0, 0.5) pins it to the left middle.
        HintWnd.pivot = pivot;
        HintWnd.anchorMin = pivot;
        HintWnd.anchorMax = pivot;
    }

    public void HideHint()
    {
        // This also removes the sound listener, so a hidden hint leaves no listeners on the
        // button.
        HintButton.onClick.RemoveAllListeners();
        HintWnd.gameObject.SetActive(false);
    }
}
