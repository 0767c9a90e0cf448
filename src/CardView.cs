using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Карта в руке: имя, цена в стамине, иконка, кнопка выбора.
/// Выбранная карта стоит выше своей базовой позиции.
/// </summary>
public class CardView : MonoBehaviour
{
    [Header("UI")]
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI costText;
    public Image icon;
    public Button button;

    private Vector2 _basePosition;
    private float _raise;

    /// <summary>Заполняет карту. raise — на сколько поднимается выбранная карта (px).</summary>
    public void Setup(CardData data, float raise)
    {
        _raise = raise;
        if (nameText) nameText.text = data.cardName;
        if (costText) costText.text = data.staminaCost.ToString();
        if (icon) icon.sprite = data.icon;
    }

    /// <summary>Место карты в руке (сообщает HotbarAnimator после раскладки).</summary>
    public void SetBasePosition(Vector2 pos)
    {
        _basePosition = pos;
    }

    public void SetSelected(bool selected)
    {
        ((RectTransform)transform).anchoredPosition = _basePosition + (selected ? Vector2.up * _raise : Vector2.zero);
    }
}
