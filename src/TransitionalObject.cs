using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An object that appears and disappears with a fade. It fades in over Delay seconds each time it
/// is enabled; TriggerFadeOut fades it out over Delay seconds and then deactivates it. With a Delay
/// of 0 both happen at once.
/// </summary>
public class TransitionalObject : MonoBehaviour
{
    public float Delay = 0.5f;

    private Graphic[] Graphics;
    private float[] GraphicsAlpha;
    private bool IsFadingOut = false;

    void Awake()
    {
        CollectGraphics();
    }

    void OnEnable()
    {
        // Graphics added after Awake (a window filled in code) are picked up on the next enable.
        if (Graphics == null || Graphics.Length == 0)
        {
            CollectGraphics();
        }
        IsFadingOut = false;
        if (Delay > 0f)
        {
            StartCoroutine(CoFadeIn());
        }
        else
        {
            SetAlpha(1f);
        }
    }

    public void TriggerFadeOut()
    {
        // An inactive object cannot run the fade, and it is already hidden.
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }
        if (IsFadingOut)
            return;

        IsFadingOut = true;
        StopAllCoroutines();
        StartCoroutine(CoFadeOut());
    }

    public void TriggerFadeOutIfActive()
    {
        if (gameObject.activeInHierarchy)
        {
            TriggerFadeOut();
        }
    }

    IEnumerator CoFadeIn()
    {
        float time = 0f;
        SetAlpha(0f);
        while (time < Delay)
        {
            yield return null;
            time += Time.deltaTime;
            SetAlpha(Mathf.Clamp01(time / Delay));
        }
        SetAlpha(1f);
    }

    IEnumerator CoFadeOut()
    {
        float time = 0f;
        float start_alpha = GetAlpha();
        while (time < Delay)
        {
            SetAlpha(start_alpha * (1f - Mathf.Clamp01(time / Delay)));
            yield return null;
            time += Time.deltaTime;
        }
        // The graphics get their own alpha back, so the next enable fades in to it.
        SetAlpha(1f);
        IsFadingOut = false;
        gameObject.SetActive(false);
    }

    void CollectGraphics()
    {
        Graphics = GetComponentsInChildren<Graphic>(true);
        GraphicsAlpha = new float[Graphics.Length];
        for (int i = 0; i < Graphics.Length; i++)
        {
            GraphicsAlpha[i] = Graphics[i].color.a;
        }
    }

    /// <summary>
    /// The fraction (0..1) of each graphic's own alpha to show.
    /// </summary>
    void SetAlpha(float fraction)
    {
        if (Graphics == null)
            CollectGraphics();

        for (int i = 0; i < Graphics.Length; i++)
        {
            if (Graphics[i])
            {
                Color color = Graphics[i].color;
                color.a = GraphicsAlpha[i] * fraction;
                Graphics[i].color = color;
            }
        }
    }

    float GetAlpha()
    {
        if (Graphics == null)
            CollectGraphics();

        for (int i = 0; i < Graphics.Length; i++)
        {
            if (Graphics[i] && GraphicsAlpha[i] > 0f)
            {
                return Graphics[i].color.a / GraphicsAlpha[i];
            }
        }
        return 1f;
    }
}
