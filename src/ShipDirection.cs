/*
 * Keeps an arrow at the screen edge pointing toward playerShip while that ship is outside the
 * camera view. Each frame Update turns the ship's position into viewport coordinates and hides the
 * arrow when the ship is inside. Otherwise it anchors the arrow at the clamped edge point, turns
 * it toward the ship and shifts its pivot so the arrow stays on screen. When the target is gone,
 * the component destroys its own object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Направление корабля
/// </summary>
public class ShipDirection : MonoBehaviour
{
    /// <summary>
    /// Ссылка на изображение иконки
    /// </summary>
    private Image image;
    /// <summary>
    /// Ссылка на трансформ иконки
    /// </summary>
    private RectTransform rect;
    public Transform playerShip;

    /// <summary>
    /// Первичная подготовка
    /// </summary>
    void Start()
    {
        image = GetComponentInChildren<Image>();
        rect = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Обновление состояния - показать у края экрана указатель на корабль, если он вне поля зрения
    /// </summary>
    void Update()
    {
        if (playerShip == null)
        {
            Destroy(gameObject);
            return;
        }
        var relativePosition = Camera.main.WorldToViewportPoint(playerShip.position);
        // The inequalities are strict, so a ship exactly on a viewport edge counts as outside.
        bool inVisVieport = relativePosition.x > 0 && relativePosition.x < 1 && relativePosition.y > 0 && relativePosition.y < 1;
        image.enabled = !inVisVieport;

        if (!inVisVieport)
        {
            Vector2 anchoredPos;
            // Clamping to 0..1 pins the anchor to the nearest edge, for example viewport (1.4,
            // 0.5) anchors at (1, 0.5).
            anchoredPos.x = Mathf.Min(relativePosition.x, 1);
            anchoredPos.x = Mathf.Max(anchoredPos.x, 0);
            anchoredPos.y = Mathf.Min(relativePosition.y, 1);
            anchoredPos.y = Mathf.Max(anchoredPos.y, 0);

            rect.anchorMin = anchoredPos;
            rect.anchorMax = anchoredPos;

            Vector3 distance = playerShip.position - Camera.main.transform.position;
            // Using the camera-to-ship vector as the up direction turns the image's up axis toward
            // the ship, and only the z angle is kept.
            Vector3 rotation = Quaternion.LookRotation(Vector3.forward, distance).eulerAngles;
            rotation.x = 0;
            rotation.y = 0;
            image.transform.rotation = Quaternion.Euler(rotation);

            Vector2 pivot = new Vector2(0.5f, 0.5f);

            // The pivot moves to the side past the edge, so at x 1.4 the pivot x becomes 1 and the
            // arrow's right side rests on the screen edge.
            if (relativePosition.x > 1)
            {
                pivot.x = 1;
            }
            else if (relativePosition.x < 0)
            {
                pivot.x = 0;
            }

            if (relativePosition.y > 1)
            {
                pivot.y = 1;
            }
            else if (relativePosition.y < 0)
            {
                pivot.y = 0;
            }

            rect.pivot = pivot;
        }
    }
}
