using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Обрабатывает состояние окна результатов битвы
/// </summary>
public class BattleResultWnd : MonoBehaviour
{
    /// <summary>
    /// Картинка с текстом в шапке
    /// </summary>
    public Image Header;
    /// <summary>
    /// картинка победы (en)
    /// </summary>
    public Sprite VictoryEng;
    /// <summary>
    /// Картинка победы (ru)
    /// </summary>
    public Sprite VictoryRus;
    /// <summary>
    /// Картинка поражения (eng)
    /// </summary>
    public Sprite DefeatEng;
    /// <summary>
    /// картинка поражения (rus)
    /// </summary>
    public Sprite DefeatRus;
    /// <summary>
    /// Название корабля игрока
    /// </summary>
    public Text ShipName;
    /// <summary>
    /// изображение корабля
    /// </summary>
    public Image ShipImage;
    /// <summary>
    /// список кораблей
    /// </summary>
    public ShpsList ShipList;
    /// <summary>
    /// Текст полученных денег
    /// </summary>
    public Text Money;
    /// <summary>
    /// Текст полученного опыта
    /// </summary>
    public Text Exp;
    /// <summary>
    /// Текст нанесённого урона
    /// </summary>
    public Text Dmg;
    /// <summary>
    /// Текст совершённых убийств
    /// </summary>
    public Text Kills;
    /// <summary>
    /// Текст полученного/потерянного рейтинга
    /// </summary>
    public Text Score;

    /// <summary>
    /// Время задержки показа окна
    /// </summary>
    public float showResultWndDelay = 2f;

    /// <summary>
    /// Кнопка возвращения в ангар
    /// </summary>
    public Button ToHangarBtn;
    /// <summary>
    /// Кнопка наблюдения
    /// </summary>
    public Button SpectateBtn;

    /// <summary>
    /// Кнопка перехода в статистику
    /// </summary>
    public Transform StatisticsBtn;
    /// <summary>
    /// Элемент-контейнер для отображения друзей
    /// </summary>
    public Transform FriendTeam;
    /// <summary>
    /// Элемент-контейнер для отображения врагов
    /// </summary>
    public Transform EnemyTeam;
    /// <summary>
    /// Префаб с краткой информацией об участнике битвы
    /// </summary>
    public PlayerShortInfoItem PlayerShortInfoPrefab;
    /// <summary>
    /// Префаб со статистикой участника битвы
    /// </summary>
    public BattleStats BattleStatsPrefab;
    /// <summary>
    /// Контейнер для отображения полученного лута
    /// </summary>
    public Transform LootRoot;
    /// <summary>
    /// Префаб лута
    /// </summary>
    public LootItem LootItemPrefab;
    /// <summary>
    /// Объект-референс, отображающий, что лут в этом бою не с был
    /// </summary>
    public Transform NoLootMsg;
    /// <summary>
    /// Объект-референс окна ифнормации для лута
    /// </summary>
    public Transform LootInfoPanel;
    /// <summary>
    /// Изображение для информации о луте
    /// </summary>
    public Image LootImg;
    /// <summary>
    /// Текст-референс имени лута
    /// </summary>
    public Text LootName;
    /// <summary>
    /// Текст-референс описания лута
    /// </summary>
    public Text LootDescription;
    /// <summary>
    /// Текст-референс количиства лута имеющегося у пользователя
    /// </summary>
    public Text LootStorageCount;

    /// <summary>
    /// Ссылка на скрипт контроллера камеры
    /// </summary>
    private CameraMove cameraController;

    /// <summary>
    /// Экземпляры объектов отображения краткой информации об участниках битвы по их идентификаторам
    /// </summary>
    private Dictionary<int, List<PlayerShortInfoItem>> ShotInfoInstances = new Dictionary<int, List<PlayerShortInfoItem>>();

    /// <summary>
    /// Set only by DisableSpectate; while false, leaving for the hangar tells the server the player
    /// quit the battle.
    /// </summary>
    private bool isBattleEnds;

    // Start is called before the first frame update
    void Start()
    {
        // Taken before the window deactivates itself below, so OnEnable and OnDisable can freeze
        // and unfreeze this camera.
        cameraController = Camera.main.GetComponent<CameraMove>();

        ToHangarBtn.onClick.AddListener(OnHangarClick);
        SpectateBtn.onClick.AddListener(OnSpectateClick);
        // Last sibling draws on top of the other UI under the same parent.
        gameObject.transform.SetAsLastSibling();

        // Hidden until Show is called; this also runs OnDisable, which turns camera movement back
        // on.
        gameObject.SetActive(false);
        // Short info replies arrive later; the handler fills the rows created in SetResult.
        // Unsubscribed in OnDestroy.
        UserManager.GetInstance().OnGetShortInfo += BattleResultWnd_OnGetShortInfo;
    }

    void OnDestroy()
    {
        UserManager.GetInstance().OnGetShortInfo -= BattleResultWnd_OnGetShortInfo;
    }

    /// <summary>
    /// Показать окно результатов 
    /// </summary>
    /// <param name="is_victory">Победа/поражение; если не задано, заголовок не меняется</param>
    public void Show(bool? is_victory=null)
    {
        Debug.Log("BattleResultWnd::Show");
        gameObject.SetActive(true);
        // A null argument keeps the current header sprite, so Show can be called again without
        // knowing the outcome.
        if (is_victory != null)
        {
            // Any language other than English gets the Russian sprites.
            if (UserManager.GetInstance().GetCurrentLanguage() == SystemLanguage.English)
            {
                Header.sprite = (bool)is_victory ? VictoryEng : DefeatEng;
            }
            else
            {
                Header.sprite = (bool)is_victory ? VictoryRus : DefeatRus;
            }
        }
    }

    /// <summary>
    /// Отключить кнопку наблюдения
    /// </summary>
    public void DisableSpectate()
    {
        isBattleEnds = true;
        SpectateBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Отобразить информацию о луте в блоке
    /// </summary>
    /// <param name="item"></param>
    private void OnLootItemClick(LootEntry item)
    {
        LootImg.sprite = item.GetSprite();
        LootName.text = item.GetName();
        LootDescription.text = item.GetDescription();
        // The localized text is a format string whose {0} receives the amount of this loot the
        // user already owns.
        LootStorageCount.text = string.Format(LocalizationManager.GetInstance().GetText("LOOT_CURRENT_COUNT"), UserManager.GetInstance().GetLoot(item.id));
        LootInfoPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Задать результат боя
    /// </summary>
    /// <param name="result"></param>
    public void SetResult(Battle.Result result)
    {
        Money.text = result.money.ToString();
        Exp.text = result.exp.ToString();
        // Damage is shown ten times the stored value with up to two decimals, e.g. 1.2345 becomes
        // "12.35". BattleStats uses the same scale.
        Dmg.text = string.Format("{0:0.##}", result.dmg * 10);
        Kills.text = result.kills.ToString();
        Score.text = result.score_diff.ToString();

        // A failure in the loot list is only logged, so the team lists and ship name below are
        // still filled.
        try
        {
            Debug.LogFormat("ResultWnd::Loot: Count: {0}", result.loot.Length);
            // An empty loot array shows the "no loot" message and creates no items.
            NoLootMsg.gameObject.SetActive(result.loot.Length == 0);

            foreach (var loot in result.loot)
            {
                Debug.LogFormat("ResultWnd::Loot: Type: {0}. Val: {1}", loot.id, loot.value);
                var loot_item = Instantiate(LootItemPrefab, LootRoot);
                // Throws if the loot id has no entry in LootData; that is caught below and skips
                // the remaining loot.
                loot_item.SetItem(GameEntryManager.GetInstance().LootData[loot.id], loot.value, -1);
                // Loot items are shown at three quarters of the prefab scale.
                loot_item.transform.localScale = new Vector2(0.75f, 0.75f);
                loot_item.OnItemClick += OnLootItemClick;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        var battle_data = UserManager.GetInstance().GetBattleData();
        if (battle_data != null)
        {
            try
            {
                foreach (PlayerBattleInfo bInfo in battle_data.Players)
                {
                    // Players sharing the local player's team go to the friend column; every other
                    // team goes to the enemy column.
                    var instance = Instantiate(PlayerShortInfoPrefab, (bInfo.TeamId == battle_data.PlayerTeamId ? FriendTeam : EnemyTeam));
                    // One id can own several rows, so each id maps to a list and a reply updates
                    // all of them.
                    if (!ShotInfoInstances.ContainsKey(bInfo.Id))
                    {
                        ShotInfoInstances.Add(bInfo.Id, new List<PlayerShortInfoItem>());
                    }
                    ShotInfoInstances[bInfo.Id].Add(instance);

                    BattleStats battle_stats = Instantiate(BattleStatsPrefab, instance.transform);
                    // The stats row reads live numbers from the battle data at this index.
                    battle_stats.PlayerIdx = bInfo.Idx;

                    if (bInfo.Id == UserManager.GetInstance().GetId())
                    {
                        ShipInfo shipInfo = ShipList.ShipsPrefabls[UserManager.GetInstance().GetCurrentUserShip()].GetComponent<ShipInfo>();
                        ShipName.text = shipInfo.GetLocalizedName();
                        ShipImage.sprite = shipInfo.GetSprite();
                    }

                    // Asks for the name and ship icon of every player; the answer arrives through
                    // OnGetShortInfo.
                    UserManager.GetInstance().GetUserShortInfo(bInfo.Id);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        else
        {
            // Without battle data the result is for an offline battle, so the offline ship is
            // shown and the statistics button is hidden.
            ShipInfo shipInfo = ShipList.ShipsPrefabls[UserManager.GetInstance().GetCurrentUserOfflineShip()].GetComponent<ShipInfo>();
            ShipName.text = shipInfo.GetLocalizedName();
            ShipImage.sprite = shipInfo.GetSprite();

            StatisticsBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Обработка события, когда получена краткая информация о пользователе - обновить иконку его корабля и имя
    /// </summary>
    /// <param name="info">Краткая информация о пользователе</param>
    private void BattleResultWnd_OnGetShortInfo(ShortUserInfo info)
    {
        // Replies for users with no row in this window are ignored.
        if (ShotInfoInstances.ContainsKey(info.Id))
        {
            foreach (var piItem in ShotInfoInstances[info.Id])
            {
                piItem.SetShortInfo(info, true, true, true);
            }
        }
    }

    /// <summary>
    /// Действие при нажатии кнопки "в ангар"
    /// </summary>
    private void OnHangarClick()
    {
        // Если битва ещё не закончилась, сообщить серверу о выходе из неё
        if (!isBattleEnds)
        {
            // Tells the server the player is leaving a battle that is still running.
            NetworkManager.GetInstance().Send(new CBattleEnd(), 3);
        }
        // Restores the sound volume before the scene changes.
        UserManager.GetInstance().RevertTempSoundVolume();
        SceneManager.LoadScene("Hangar");
    }

    /// <summary>
    /// Действие при нажатии кнопки "наблюдения"
    /// </summary>
    private void OnSpectateClick()
    {
        UserManager.GetInstance().RevertTempSoundVolume();
    }

    /// <summary>
    /// Действие при активации окна результатов битвы - заморозить камеру, чтобы задний фон оставался лишь фоном, без движения
    /// </summary>
    void OnEnable()
    {
        if (cameraController)
        {
            cameraController.is_moving = false;
        }
    }

    /// <summary>
    /// Действие при деактивации окна результатов битвы - включить камеру
    /// </summary>
    void OnDisable()
    {
        if (cameraController)
        {
            cameraController.is_moving = true;
        }
    }
}
