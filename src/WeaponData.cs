/*
 * Defines a weapon as a project asset with a name and icon, a currency reward, base combat stats,
 * and a list of card entries that each pair a card with a copy count.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Battle/Weapon Data")]
public class WeaponData : ScriptableObject
{
    [Header("Info")]
    public string weaponName;
    public Sprite icon;

    [Header("Reward")]
    [Tooltip("Сколько валюты даёт враг при убийстве")]
    public int currencyReward = 0;

    public int defence = 0;

    [Header("Base Stats")]
    public int weaponDamage = 20;
    public int maxHP = 100;
    public int maxStamina = 100;
    public int staminaRegen = 25;
    public int bonusStaminaRegen = 10;

    [Header("Card Pool — карты добавляются в пул столько раз, сколько указано")]
    public List<WeaponCardEntry> cardEntries = new List<WeaponCardEntry>();
}

[System.Serializable]
public class WeaponCardEntry
{
    public CardData cardData;
    /// <summary>
    /// Min(1) holds the count at one or more only for values entered in the inspector.
    /// </summary>
    [Min(1)]
    public int count = 1;
}
