/// <summary>
/// Сериализуемый снапшот состояния игры между сценами (Home ↔ Dungeon).
/// Позиции храним как float, чтобы JsonUtility мог сериализовать Vector3 без
/// дополнительных обёрток.
/// </summary>
[System.Serializable]
public class SaveData
{
    // Позиция и поворот игрока
    public float posX;
    public float posY;
    public float posZ;
    public float rotY;

    // HP игрока: -1 означает, что значение не сохранено
    public int playerHP = -1;

    // Персистентность оружия и навыков между циклами смерти
    public string selectedWeaponName = "";
    public string[] equippedSkillNames = System.Array.Empty<string>();
    public string[] aliveSkillNames = System.Array.Empty<string>();

    // Побеждённые зоны — имена GameObject-зон из Hierarchy
    public string[] defeatedBattleZoneNames = System.Array.Empty<string>();

    // Открытые сундуки — имена GameObject'ов из Hierarchy
    public string[] openedChestNames = System.Array.Empty<string>();

    // Открытые двери — имена GameObject'ов
    public string[] openedDoorNames = System.Array.Empty<string>();

    // Активированные тогглы (рычаги) — имена GameObject'ов
    public string[] activatedToggleNames = System.Array.Empty<string>();

    // Валюта игрока
    public int currency;

    // Бонусы от улучшений оружия
    public int bonusDamage;
    public int bonusDefence;
    public int bonusMaxHP;
    public int bonusMaxStamina;
    public int bonusStaminaRegen;

    // Счётчики боёв без Blue / Gold
    public int battlesWithoutBlue;
    public int battlesWithoutGold;

    // Подобран ли ключ от сундука
    public bool chestKeyCollected;

    // HP босса: -1 означает, что босс ещё не был сохранён
    public int dragonHP = -1;
}
