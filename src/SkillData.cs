using UnityEngine;

/// <summary>
/// ScriptableObject для навыка. Один asset = один навык.
/// Для активных навыков (category=Active) нужно заполнить cardData.
/// Для пассивных — passiveData.
/// </summary>
[CreateAssetMenu(menuName = "Battle/Skill")]
public class SkillData : ScriptableObject
{
    [Header("Info")]
    public string skillName;
    [TextArea]
    public string description;
    public Sprite icon;

    [Header("Category")]
    public SkillCategory category;

    [Header("Active — заполнить если category = Active")]
    [Tooltip("Карта, которая гарантированно добавляется в пул на каждый раунд")]
    public CardData cardData;

    [Header("Passive — заполнить если category = Passive")]
    public PassiveSkillData passiveData;

    public bool IsActive => category == SkillCategory.Active;
    public bool IsPassive => category == SkillCategory.Passive;

    /// <summary>Проверка валидности конфигурации asset'а.</summary>
    public bool IsValid()
    {
        if (IsActive) return cardData != null;
        if (IsPassive) return passiveData != null;
        return false;
    }
}
