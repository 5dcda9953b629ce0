using UnityEngine;

/// <summary>
/// Drifts its object slowly while enabled, so a camera carrying it pans over the backdrop and the
/// far and near layers shift against each other. The loading screen enables it for a while.
/// </summary>
public class ParralaxItem : MonoBehaviour
{
    /// <summary>
    /// Units per second in x and y.
    /// </summary>
    public Vector2 Speed = new Vector2(0.4f, 0.15f);

    void Update()
    {
        Vector3 position = transform.position;
        position.x += Speed.x * Time.deltaTime;
        position.y += Speed.y * Time.deltaTime;
        transform.position = position;
    }
}
