using UnityEngine;

/// <summary>
/// ScriptableObject-библиотека всех навыков игры.
/// </summary>
[CreateAssetMenu(menuName = "Battle/Skill Database")]
public class SkillDatabase : ScriptableObject
{
    public SkillData[] allSkills;

    /// <summary>Поиск навыка по имени. Возвращает null, если не найден.</summary>
    public SkillData Find(string skillName)
    {
        foreach (var skill in allSkills)
        {
            if (skill != null && skill.name == skillName)
                return skill;
        }
        return null;
    }
}
