using UnityEngine;

/// <summary>
/// A bar that shows a value from 0 to 1 by the horizontal scale of its fill.
/// </summary>
public class ProgressBar : MonoBehaviour
{
    /// <summary>
    /// The child that grows with the value; its x scale is the value.
    /// </summary>
    public Transform Fill;

    private float CurrentValue = 0f;

    /// <summary>
    /// Kept within 0..1; reading gives back the kept value.
    /// </summary>
    public float Value
    {
        get { return CurrentValue; }
        set
        {
            CurrentValue = Mathf.Clamp01(value);
            UpdateFill();
        }
    }

    void Awake()
    {
        UpdateFill();
    }

    void UpdateFill()
    {
        if (Fill)
        {
            Vector3 scale = Fill.localScale;
            scale.x = CurrentValue;
            Fill.localScale = scale;
        }
    }
}
