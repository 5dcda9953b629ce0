using UnityEngine;

/// <summary>
/// Ограничение камеры границами карты и отображение этих границ
/// </summary>
public class MapLimit : MonoBehaviour
{
    /// <summary>
    /// Половины размеров карты по осям
    /// </summary>
    public Vector2 MapLimits;
    /// <summary>
    /// Линия, отображающая границу карты
    /// </summary>
    public LineRenderer LineRenderer;

    /// <summary>
    /// Ссылка на главную камеру
    /// </summary>
    Camera MainCamera;
    /// <summary>
    /// Ссылка на скрипт тестовой сцены битвы
    /// </summary>
    TestBattleSceneScript battleScript;

    /// <summary>
    /// Стартовая подготовка - построить границу карты и подписаться на окончание битвы
    /// </summary>
    void Start()
    {
        MainCamera = Camera.main;
        battleScript = FindObjectOfType<TestBattleSceneScript>();

        // Corners of a rectangle centred on the origin, e.g. limits (50, 30) span x −50..50 and y
        // −30..30.
        Vector3[] positions = {
            new Vector3(MapLimits.x, MapLimits.y),
            new Vector3(MapLimits.x, -MapLimits.y),
            new Vector3(-MapLimits.x, -MapLimits.y),
            new Vector3(-MapLimits.x, MapLimits.y)
        };

        LineRenderer.positionCount = 4;
        LineRenderer.SetPositions(positions);
        LineRenderer.loop = true;
        LineRenderer.useWorldSpace = true;

        // With no battle data there is no battle-end event to subscribe to.
        if (UserManager.GetInstance().GetBattleData() != null)
        {
            UserManager.GetInstance().GetBattleData().OnBattleEndEvent += OnBattleEndEvent;
        }
    }

    void Update()
    {
        // Pulls the camera back onto the border on any axis where it went past the limit, keeping
        // z. At exactly 0 the sign is −1, which still gives 0.
        if (Mathf.Abs(MainCamera.transform.position.x) > MapLimits.x || Mathf.Abs(MainCamera.transform.position.y) > MapLimits.y)
        {
            Vector3 newPos = new Vector3();

            newPos.x = Mathf.Min(Mathf.Abs(MainCamera.transform.position.x), MapLimits.x) * (MainCamera.transform.position.x > 0 ? 1 : -1);
            newPos.y = Mathf.Min(Mathf.Abs(MainCamera.transform.position.y), MapLimits.y) * (MainCamera.transform.position.y > 0 ? 1 : -1);
            newPos.z = MainCamera.transform.position.z;

            MainCamera.transform.position = newPos;
        }

        Vector2 offs = LineRenderer.material.mainTextureOffset;
        // Scrolls the border texture by one unit per second and wraps it back at −1.
        offs.y -= Time.deltaTime;
        if (offs.y <= -1)
        {
            offs.y = 0;
        }
        LineRenderer.material.mainTextureOffset = offs;
    }

    // Корабль вошёл в зону границы
    private void OnTriggerEnter2D(Collider2D coll)
    {
        // Компонент корабля
        var ShipComponent = coll.gameObject.GetComponent<ShipScript>();
        // Если не нашли
        if (ShipComponent == null) return;
        
        // Autopilot is turned off only for the player's ship and AI ships while they cross the
        // border zone.
        if (ShipComponent.IsThisPlayerControlled() || ShipComponent.IsAI())
        {
            // Выключена возможность автопилота пока пересекаем границу
            ShipComponent.Autopilot = false;
        }

        if (battleScript != null && ShipComponent.IsThisPlayerControlled())
        {
            battleScript.Autopilot = false;
        }
    }

    // Корабль вышел из зоны границы
    private void OnTriggerExit2D(Collider2D coll)
    {
        // Компонент получения корабля
        var ShipComponent = coll.gameObject.GetComponent<ShipScript>();
        // Если не нашли
        if (ShipComponent == null) return;

        if (ShipComponent.IsThisPlayerControlled() || ShipComponent.IsAI())
        {
            // Снова включить автопилот
            ShipComponent.Autopilot = true;
        }

        // A player ship that dies inside the zone does not give autopilot back to the battle
        // script.
        if (battleScript != null && ShipComponent.IsThisPlayerControlled() && ShipComponent.health > 0)
        {
            battleScript.Autopilot = true;
        }
    }

    /// <summary>
    /// Когда сервер сообщает, что игра окончена
    /// </summary>
    private void OnBattleEndEvent()
    {
        // Больше не включаем автопилот
        if (battleScript != null)
        {
            // After the battle ends, leaving the zone no longer turns the battle script's
            // autopilot on.
            battleScript.Autopilot = false;
            battleScript = null;
        }
    }
}
