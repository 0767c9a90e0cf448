using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Глобальное хранилище наследуемых навыков: навыки погибшего игрока переходят в следующую жизнь.
/// Сохраняется между сценами через DontDestroyOnLoad, по аналогии с CurrencyStorage.
/// </summary>
public class InheritanceStorage : MonoBehaviour
{
    public static InheritanceStorage Instance { get; private set; }

    private readonly List<SkillData> _aliveSkills = new List<SkillData>();

    /// <summary>Навыки, которые перейдут в следующую жизнь.</summary>
    public IReadOnlyList<SkillData> AliveSkillList => _aliveSkills;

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

    /// <summary>Запоминает навыки, экипированные у погибшего игрока (заменяя прежние).</summary>
    public void CollectSkillsFromPlayer(PlayerBattleEntity player)
    {
        _aliveSkills.Clear();
        _aliveSkills.AddRange(player.skillLoadout.GetAll());
    }

    /// <summary>Загружает навыки из сохранения по именам asset'ов.</summary>
    public void LoadFromSave(string[] names, SkillDatabase database)
    {
        _aliveSkills.Clear();
        foreach (var skillName in names)
        {
            var skill = database.Find(skillName);
            if (skill != null) _aliveSkills.Add(skill);
        }
    }

    /// <summary>Экипирует наследуемые навыки игроку (после ClearAll в WorldResetter).</summary>
    public void ApplyToPlayer(PlayerBattleEntity player)
    {
        foreach (var skill in _aliveSkills)
            player.skillLoadout.Equip(skill);
    }

    public void Clear()
    {
        _aliveSkills.Clear();
    }
}
