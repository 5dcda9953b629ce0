using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Скрипт для отображения/взаимодействия элементов управления и их изменения
/// </summary>
public class Controls : MonoBehaviour
{
    [Header("Player ship")]
    public Transform CurveController;
    public SpriteRenderer MovingPoint;
    public DragAndDrop dragAndDrop;

    [Header("Scene components")]
    public Transform ControlPanel;
    public Transform TimerControl;
    public Button LeaveBtn;
    public Transform MapHeader;
    public Transform TimerControlHighlight;
    public Transform zoomToShipHint;
    public Button MoveButton;
    public Transform MoveBtnHighlight;
    public AbilitiesPanel AbiltiesPanel;

    /// <summary>
    /// Init runs once, on the first call of any public setter, rather than in Awake.
    /// </summary>
    private bool isInit = false;

    /// <summary>
    /// Инициализация объекта
    /// </summary>
    void Init()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;

        // Requires an object tagged "Player" with Curve and DragAndDrop components in its
        // children, or Init throws.
        var player_ship = GameObject.FindGameObjectWithTag("Player");
        CurveController = player_ship.GetComponentInChildren<Curve>().transform;
        dragAndDrop = player_ship.GetComponentInChildren<DragAndDrop>();
        MovingPoint = dragAndDrop.gameObject.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Задать интерактивность для кнопки движения и, если указано, заблокировать/разблокировать умения
    /// </summary>
    /// <param name="move_btn"></param>
    /// <param name="abilities"></param>
    public void SetControlIteractable(bool move_btn, bool? abilities = null)
    {
        // Every public setter calls Init first, so the player ship references exist before use.
        Init();

        MoveButton.interactable = move_btn;
        MoveBtnHighlight.gameObject.SetActive(move_btn);

        if (abilities != null)
        {
            // Stores the choice for the panel as well as locking or unlocking the abilities right
            // away.
            AbiltiesPanel.IsAutoUnlock = (bool)abilities;
            if ((bool)abilities)
            {
                AbiltiesPanel.UnlockAbilities();
            }
            else
            {
                AbiltiesPanel.LockAbilities();
            }
        }
    }

    /// <summary>
    /// Включить/отключить кнопки перемещения и использования умений
    /// </summary>
    /// <param name="enable_move_btn">Включить/отключить кнопку перемещения</param>
    /// <param name="enable_abilities_panel">включить/выключить панель умений</param>
    public void SetContolsEnabled(bool enable_move_btn, bool enable_abilities_panel)
    {
        Init();
        MoveButton.gameObject.SetActive(enable_move_btn);
        AbiltiesPanel.gameObject.SetActive(enable_abilities_panel);
    }

    /// <summary>
    /// Включить/выключить панель управления
    /// </summary>
    /// <param name="control_panel">отключить/выключить всю панель целиком (вообще всю)</param>
    /// <param name="timer_control">отключить/выключить элемент с отображением таймера боя</param>
    /// <param name="leave_btn">отключить/выключить кнопку позорного побега с боя</param>
    public void SetControlPanelEnabled(bool control_panel, bool timer_control=false, bool leave_btn = false)
    {
        Init();
        // A zero transition delay makes the panel appear or disappear at once.
        ControlPanel.GetComponent<TransitionalObject>().Delay = 0;
        ControlPanel.gameObject.SetActive(control_panel);
        // The timer and the leave button default to hidden when their arguments are left out.
        TimerControl.gameObject.SetActive(timer_control);
        LeaveBtn.gameObject.SetActive(leave_btn);
    }

    /// <summary>
    /// Показать/скрыть курсор перемещения корабля и задать возможность его перетаскивать/нет
    /// </summary>
    /// <param name="is_visible">Видимость курсора</param>
    /// <param name="is_interable">Возможность перетаскивать курсор</param>
    public void SetPlayerMovingPointEnabled(bool is_visible, bool is_interable)
    {
        Init();
        // Hides the curve and the point sprite together; dragging is switched separately, so a
        // visible point can still be locked.
        CurveController.gameObject.SetActive(is_visible);
        MovingPoint.enabled = is_visible;
        dragAndDrop.enabled = is_interable;
    }

    /// <summary>
    /// Отобразить/скрыть подсказку приближения к игроку
    /// </summary>
    /// <param name="value">видимость подсказки</param>
    public void ShowZoomToShipHighLight(bool value)
    {
        Init();
        zoomToShipHint.gameObject.SetActive(value);
    }

    /// <summary>
    /// Включить/отключить заголовок в строке карты
    /// </summary>
    /// <param name="is_enabled">Показать/скрыть заголовок</param>
    public void SetMapHeaderEnabled(bool is_enabled)
    {
        Init();
        MapHeader.gameObject.SetActive(is_enabled);
    }
}
