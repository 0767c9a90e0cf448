using UnityEngine;
using VContainer;
using VContainer.Unity;
using Cysharp.Threading.Tasks;

/// <summary>
/// Бонусы от улучшений оружия и счётчики гарантии редкости.
/// Сохраняется между сценами через DontDestroyOnLoad, по аналогии с CurrencyStorage.
/// </summary>
public class WeaponUpgradeTracker : MonoBehaviour
{
    public static WeaponUpgradeTracker Instance { get; private set; }

    [Header("Шансы редкости")]
    [Tooltip("Шанс золотого (редкого) улучшения на карточку")]
    public float goldChance = 0.10f;
    [Tooltip("Шанс синего (необычного) улучшения на карточку")]
    public float blueChance = 0.25f;

    // Счётчики боёв подряд без Blue / Gold (для гарантии в WeaponUpgradeGenerator)
    public int BattlesWithoutBlue { get; private set; }
    public int BattlesWithoutGold { get; private set; }

    // Накопленные бонусы к статам игрока
    public int BonusDamage       { get; private set; }
    public int BonusDefence      { get; private set; }
    public int BonusMaxHP        { get; private set; }
    public int BonusMaxStamina   { get; private set; }
    public int BonusStaminaRegen { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        if (Instance == this) Instance = null;
    }

    /// <summary>Учитывает выпавшие редкости: счётчик обнуляется, если редкость была, иначе растёт.</summary>
    public void RecordBattle(bool hasBlue, bool hasGold)
    {
        BattlesWithoutBlue = hasBlue ? 0 : BattlesWithoutBlue + 1;
        BattlesWithoutGold = hasGold ? 0 : BattlesWithoutGold + 1;
    }

    /// <summary>Добавляет значение улучшения к его стату и обновляет HP-бар игрока.</summary>
    public void ApplyUpgrade(WeaponUpgrade upgrade, PlayerBattleEntity player)
    {
        switch (upgrade.stat)
        {
            case UpgradeStat.Damage:       BonusDamage       += upgrade.value; break;
            case UpgradeStat.Defence:      BonusDefence      += upgrade.value; break;
            case UpgradeStat.MaxHP:        BonusMaxHP        += upgrade.value; break;
            case UpgradeStat.MaxStamina:   BonusMaxStamina   += upgrade.value; break;
            case UpgradeStat.StaminaRegen: BonusStaminaRegen += upgrade.value; break;
        }
        player.NotifyHealthChanged();
    }

    /// <summary>Загружает значения из сохранения (порядок как в SaveData).</summary>
    public void LoadFromSave(int bonusDamage, int bonusDefence, int bonusMaxHP,
        int bonusMaxStamina, int bonusStaminaRegen, int battlesWithoutBlue, int battlesWithoutGold)
    {
        BonusDamage        = bonusDamage;
        BonusDefence       = bonusDefence;
        BonusMaxHP         = bonusMaxHP;
        BonusMaxStamina    = bonusMaxStamina;
        BonusStaminaRegen  = bonusStaminaRegen;
        BattlesWithoutBlue = battlesWithoutBlue;
        BattlesWithoutGold = battlesWithoutGold;
    }

    /// <summary>Новая жизнь / новая игра: все бонусы и счётчики обнуляются.</summary>
    public void ResetForNewLife()
    {
        LoadFromSave(0, 0, 0, 0, 0, 0, 0);
    }
}

public class WeaponUpgrade
{
    public UpgradeStat stat;
    public UpgradeRarity rarity;
    public int value;

    public string StatDisplayName() => stat switch
    {
        UpgradeStat.Damage       => "Урон",
        UpgradeStat.Defence      => "Защита",
        UpgradeStat.MaxHP        => "Макс. HP",
        UpgradeStat.MaxStamina   => "Макс. стамина",
        UpgradeStat.StaminaRegen => "Рег. стамины",
        _                        => "?"
    };

    public string RarityDisplayName() => rarity switch
    {
        UpgradeRarity.Blue => "Необычное",
        UpgradeRarity.Gold => "Редкое",
        _                  => "Обычное"
    };
}
