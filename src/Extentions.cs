using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Extension helpers for UI components.
/// </summary>
public static class Extentions
{
    /// <summary>
    /// Coroutine that moves the scroll position to the content row holding target over time
    /// seconds. The row's place among the content's children gives the position: the first row is
    /// the top (or left) end, the last the bottom (or right) end. A target outside the content
    /// scrolls to the start.
    /// </summary>
    public static IEnumerator ScrollTo(this ScrollRect scroll, Transform target, float time)
    {
        if (scroll == null)
            yield break;

        Vector2 start = scroll.normalizedPosition;
        Vector2 end = GetTargetPosition(scroll, target);

        float elapsed = 0f;
        while (elapsed < time)
        {
            yield return null;
            if (scroll == null)
                yield break;
            elapsed += Time.deltaTime;
            scroll.normalizedPosition = Vector2.Lerp(start, end, time > 0f ? Mathf.Clamp01(elapsed / time) : 1f);
        }

        scroll.normalizedPosition = end;
    }

    private static Vector2 GetTargetPosition(ScrollRect scroll, Transform target)
    {
        Vector2 position = scroll.normalizedPosition;
        Transform content = scroll.content;
        float fraction = 0f;

        // The row is the target's ancestor that sits directly under the content.
        Transform row = target;
        while (row != null && content != null && row.parent != content)
        {
            row = row.parent;
        }

        if (row != null && content != null && content.childCount > 1)
        {
            fraction = (float)row.GetSiblingIndex() / (content.childCount - 1);
        }

        if (scroll.vertical)
            position.y = 1f - fraction;
        if (scroll.horizontal)
            position.x = fraction;
        return position;
    }
}
