using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.GameOverview
{
    /// <summary>
    /// Подсказка навыка по наведению: заполняет общий объект подсказки и показывает его,
    /// при уходе курсора — прячет. Тексты задаёт карточка (ChestSkillCardView, InventorySkillCardView).
    /// </summary>
    public class InheritanceTooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("Tooltip")]
        [Tooltip("Общий объект подсказки в сцене")]
        public GameObject tooltip;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI categoryText;
        public TextMeshProUGUI descriptionText;

        public string SkillName { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }

        private bool _shown;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (tooltip == null) return;
            if (nameText) nameText.text = SkillName;
            if (categoryText) categoryText.text = Category;
            if (descriptionText) descriptionText.text = Description;
            tooltip.SetActive(true);
            _shown = true;
        }

        public void OnPointerExit(PointerEventData eventData) => Hide();

        // Карточку спрятали/уничтожили под курсором — подсказка не должна зависнуть
        private void OnDisable() => Hide();

        private void Hide()
        {
            if (!_shown) return;
            _shown = false;
            if (tooltip) tooltip.SetActive(false);
        }
    }
}
