/*
 * Designer-editable asset for one passive skill: display info, a trigger, two numeric parameters,
 * and the effect type that CreateEffect passes to the factory to build the runtime effect.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Battle/Passive Skill")]
public class PassiveSkillData : ScriptableObject
{
    [Header("Info")]
    public string skillName;
    [TextArea] public string description;
    public Sprite icon;

    [Header("Trigger")]
    public PassiveTrigger trigger;

    [Header("Values")]
    [Tooltip("Общий числовой параметр: коэфф. урона, кол-во HP и т.д.")]
    public float value;
    public float value2;

    [Header("Effect Type")]
    public PassiveEffectType effectType;

    public IPassiveEffect CreateEffect() => PassiveEffectFactory.Create(this);
}
