using TMPro;
using UnityEngine;
using UnityEngine.UI;
using InheritanceTooltipTrigger = UI.GameOverview.InheritanceTooltipTrigger;

/// <summary>
/// Карточка навыка в списке (инвентарь в бою, меню наследования): иконка, имя, категория
/// и тексты подсказки для InheritanceTooltipTrigger на этом же объекте.
/// </summary>
public class InventorySkillCardView : MonoBehaviour
{
    [Header("UI")]
    public Image icon;
    public TextMeshProUGUI skillNameText;
    public TextMeshProUGUI categoryText;

    public void Initialize(SkillData skill)
    {
        string category = skill.IsActive ? "Активный" : "Пассивный";

        if (icon) icon.sprite = skill.icon;
        if (skillNameText) skillNameText.text = skill.skillName;
        if (categoryText) categoryText.text = category;

        var tooltip = GetComponent<InheritanceTooltipTrigger>();
        if (tooltip != null)
        {
            tooltip.SkillName = skill.skillName;
            tooltip.Category = category;
            tooltip.Description = skill.description;
        }
    }
}
