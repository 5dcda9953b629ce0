using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Статистика участника битвы
/// </summary>
public class BattleStats : MonoBehaviour
{
    /// <summary>
    /// ссылка на текст урона
    /// </summary>
    public Text DamageText;
    /// <summary>
    /// Ссылка на текст количества убийств
    /// </summary>
    public Text KillsText;
    /// <summary>
    /// Индекс игрока в списке участников битвы
    /// </summary>
    public byte PlayerIdx;

    /// <summary>
    /// Время обновления результатов
    /// </summary>
    private float updateTime = 0.25f;

    /// <summary>
    /// Обновление результата игрока на его экран
    /// </summary>
    void Update()
    {
        // Refreshes the texts every 0.25 s rather than every frame.
        updateTime -= Time.deltaTime;
        if (updateTime > 0)
        {
            return;
        }
        updateTime = 0.25f;

        // Same ×10 scale and format as the result window's damage text. PlayerIdx must be a valid
        // index into Players.
        DamageText.text = string.Format("{0:0.##}", UserManager.GetInstance().GetBattleData().Players[PlayerIdx].statistics.damage * 10);
        KillsText.text = UserManager.GetInstance().GetBattleData().Players[PlayerIdx].statistics.kills.ToString();
    }
}
