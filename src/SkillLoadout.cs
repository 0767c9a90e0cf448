using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Надетые навыки: фиксированное число слотов (длина массива).
/// Активные дают карты в пул, пассивные — эффекты в бою.
/// </summary>
[System.Serializable]
public class SkillLoadout
{
    [SerializeField] private SkillData[] slots = new SkillData[4];

    public int FreeSlots
    {
        get
        {
            int free = 0;
            foreach (var s in slots)
                if (s == null) free++;
            return free;
        }
    }

    /// <summary>Надетые навыки в порядке слотов.</summary>
    public List<SkillData> GetAll()
    {
        var list = new List<SkillData>();
        foreach (var s in slots)
            if (s != null) list.Add(s);
        return list;
    }

    /// <summary>Карты активных навыков — добавляются в пул боя.</summary>
    public List<CardData> GetActiveCards()
    {
        var list = new List<CardData>();
        foreach (var s in slots)
            if (s != null && s.IsActive && s.cardData != null) list.Add(s.cardData);
        return list;
    }

    /// <summary>Данные пассивных навыков — для PassiveSkillHandler.</summary>
    public List<PassiveSkillData> GetPassives()
    {
        var list = new List<PassiveSkillData>();
        foreach (var s in slots)
            if (s != null && s.IsPassive) list.Add(s.passiveData);
        return list;
    }

    /// <summary>Кладёт навык в первый свободный слот. Возвращает индекс слота или -1, если мест нет.</summary>
    public int Equip(SkillData skill)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null) continue;
            slots[i] = skill;
            return i;
        }
        return -1;
    }

    public void Unequip(SkillData skill)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != skill) continue;
            slots[i] = null;
            return;
        }
    }

    public void ClearAll()
    {
        for (int i = 0; i < slots.Length; i++)
            slots[i] = null;
    }
}
