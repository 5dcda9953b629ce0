using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Состояние кораблика в ангаре
/// </summary>
public class CurrentShip : MonoBehaviour
{
    /// <summary>
    /// Список кораблей
    /// </summary>
    public ShpsList ShipList;
    /// <summary>
    /// Ссылка на скрипт ангара
    /// </summary>
    public LobbyScript HangarScript;

    /// <summary>
    /// Кнопка выхода из отряда
    /// </summary>
    public Button LeaveSquadButton;

    /// <summary>
    /// Индекс отображаемого корабля в списке кораблей
    /// </summary>
    private uint current_ship;

    /// <summary>
    /// Текущий экземпляр корабля, который отображается в ангаре
    /// </summary>
    private GameObject CurentShipInstance;
    /// <summary>
    /// Модель отображаемого корабля
    /// </summary>
    private Transform Model;

    /// <summary>
    /// Объект, вращаемый для обзора корабля в ангаре
    /// </summary>
    public Transform RotationItem;

    /// <summary>
    /// Угол вращения ангара по оси y
    /// </summary>
    public float rotationY;
    /// <summary>
    /// Угол вращениля ангара по оси x
    /// </summary>
    public float rotationX;

    /// <summary>
    /// Максимальный угол наклона по оси x
    /// </summary>
    [Header("Camera move/rotation")]
    public float maxX = 30.0f;
    /// <summary>
    /// Минимальный угол наклона по оси x
    /// </summary>
    public float minX = -35.0f;

    /// <summary>
    /// Минимальное поле зрения камеры
    /// </summary>
    public float minFoV = 45;
    /// <summary>
    /// Максимальное поле зрения камеры
    /// </summary>
    public float maxFoV = 90;

    /// <summary>
    /// Скорость масштабирования
    /// </summary>
    public float zoomSpeed = -0.2f;
    /// <summary>
    /// Скорость вращения камеры по всем осям
    /// </summary>
    public float rotationSpeed = 0.3f;
    /// <summary>
    /// Поле видимости камеры - изначальное
    /// </summary>
    public float FoV = 60;

    /// <summary>
    /// Действие при нажатии кнопки покинуть отряд
    /// </summary>
    private void OnLeaveSquadBtn()
    {
        // Показать окно подтверждения выхода из отряда
        UserManager.GetInstance().ShowMessage(LocalizationManager.GetInstance().GetText("SQUAD_MESSAGE_HEADER_DEFAULT"), LocalizationManager.GetInstance().GetText("SQ_MB_LEAVE_SQUAD"), true, true, false, LocalizationManager.GetInstance().GetText("SQ_LEAVE"), string.Empty, string.Empty, () =>
        {
            // Удалить пользователя из отряда
            UserManager.GetInstance().RemoveFromSquad(UserManager.GetInstance().GetId(), SquadMemberStatus.Declined);
            // Скрыть кнопку покидания отряда
            LeaveSquadButton.gameObject.SetActive(false);
        }, null, null, "Hangar", true);
    }

    /// <summary>
    /// Первоначальная подготовка
    /// </summary>
    void Start()
    {
        // Если менеджер пользователя не создан
        if (UserManager.GetInstance() == null)
        {
            // Without a user manager nothing is subscribed and no ship is shown.
            return;
        }

        // Подписать кнопку выхода из отряда и показать её, только если игрок состоит в отряде
        if(LeaveSquadButton != null)
        {
            LeaveSquadButton.onClick.AddListener(OnLeaveSquadBtn);
            // The leave button is shown only for squad members, meaning any status other than
            // None.
            LeaveSquadButton.gameObject.SetActive(UserManager.GetInstance().GetThisPlayerSquadStatus() == SquadMemberStatus.None ? false : true);
        }

        UserManager.GetInstance().OnSquadMemberUpdate += OnSquadMemberUpdate;

        current_ship = UserManager.GetInstance().GetCurrentUserShip();
        // A ship index past the prefab list shows no ship, and the camera settings below are
        // skipped.
        if (current_ship >= ShipList.ShipsPrefabls.Length)
        {
            return;
        }
        // Создать модель корабля в ангаре
        CurentShipInstance = Instantiate(ShipList.ShipsPrefabls[current_ship]);
        // Перевести корабль в режим показа
        CurentShipInstance.GetComponent<ShipScript>().SetShowMode();
        // The ship model takes this object's position, rotation and scale.
        CurentShipInstance.transform.position = transform.position;
        CurentShipInstance.transform.rotation = transform.rotation;
        CurentShipInstance.transform.localScale = transform.localScale;

        Model = CurentShipInstance.transform.Find("model");

        Camera.main.fieldOfView = FoV;
        RotationItem.transform.rotation = Quaternion.Euler(rotationX, rotationY, 0);
    }

    // Обновление статуса участника отряда - показать/скрыть кнопку выхода из отряда
    void OnSquadMemberUpdate(int user_id, SquadMemberStatus status)
    {
        if (user_id == UserManager.GetInstance().GetId())
        {
            switch (status)
            {
                // These statuses hide the leave button; every other status shows it.
                case SquadMemberStatus.None:
                case SquadMemberStatus.Declined:
                case SquadMemberStatus.Offline:
                case SquadMemberStatus.InSquadBattle:
                    if (LeaveSquadButton != null)
                    {
                        LeaveSquadButton.gameObject.SetActive(false);
                    }
                    break;
                default:
                    if (LeaveSquadButton != null)
                    {
                        LeaveSquadButton.gameObject.SetActive(true);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Отписка от обновлений состояния отряда
    /// </summary>
    void OnDestroy()
    {
        // Removes the handler so the manager does not call into a destroyed object.
        if (UserManager.GetInstance() != null)
        {
            UserManager.GetInstance().OnSquadMemberUpdate -= OnSquadMemberUpdate;
        }
    }

    /// <summary>
    /// Обновление состояния для корабля в ангаре - его выбор, вращение камеры
    /// </summary>
    void Update()
    {
        // Если менеджер пользователя не создан
        if (UserManager.GetInstance() == null)
        {
            return;
        }
        
        // Если выбранный корабль изменился
        if (current_ship != UserManager.GetInstance().GetCurrentUserShip())
        {
            // то удалим этот корабль из просмотра и загрузим новый
            Destroy(CurentShipInstance);
            current_ship = UserManager.GetInstance().GetCurrentUserShip();
            // An out-of-range index removes the ship and shows nothing; current_ship keeps the new
            // value, so the next frame does not try again.
            if (current_ship >= ShipList.ShipsPrefabls.Length)
            {
                return;
            }
            // Загрузка корабля - то же самое, что было в Start
            CurentShipInstance = Instantiate(ShipList.ShipsPrefabls[current_ship]);
            CurentShipInstance.GetComponent<ShipScript>().SetShowMode();
            CurentShipInstance.transform.position = transform.position;
            CurentShipInstance.transform.rotation = transform.rotation;
            CurentShipInstance.transform.localScale = transform.localScale;

            Model = CurentShipInstance.transform.Find("model");
        }
        else
        {
            // Вращение и масштабирование, если не открыто окно ангара
            if (RotationItem != null && !HangarScript.IsWndShowing())
            {
                // Вращение одним касанием
                if (Input.touchCount >= 1)
                {
                    // Если касание движется
                    if ( Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        // Обновляем состояние вращения осей X и Y согласно изменениям по экрану в касании и ограничивающим переменным вращения камеры
                        rotationY += Input.GetTouch(0).deltaPosition.x * rotationSpeed;
                        // Dragging up or down tilts the view, clamped between minX and maxX;
                        // horizontal rotation has no limit.
                        rotationX += Input.GetTouch(0).deltaPosition.y * rotationSpeed;

                        rotationX = Mathf.Min(rotationX, maxX);
                        rotationX = Mathf.Max(rotationX, minX);

                        // Ротейт айтема присваиваем новое состояние
                        RotationItem.transform.rotation = Quaternion.Euler(rotationX, rotationY, 0);
                    }
                }


                // With two fingers the first finger still rotates the view in the same frame.
                if (Input.touchCount >= 2)
                {
                    // Масштабирование двумя касаниями
                    Touch touchZero = Input.GetTouch(0);
                    Touch touchOne = Input.GetTouch(1);

                    Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                    Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                    float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                    float currentMagnitude = (touchZero.position - touchOne.position).magnitude;
                    // Positive when the fingers move closer. Because zoomSpeed is negative,
                    // pinching in raises the field of view, then it is clamped to minFoV..maxFoV.
                    float difference = prevMagnitude - currentMagnitude;

                    FoV -= difference * Time.deltaTime * zoomSpeed;
                    FoV = Mathf.Min(FoV, maxFoV);
                    FoV = Mathf.Max(FoV, minFoV);
                    Camera.main.fieldOfView = FoV;
                }
            }
        }
    }
}
