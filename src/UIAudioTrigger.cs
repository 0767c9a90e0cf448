using UnityEngine.EventSystems;
using UnityEngine;

/// <summary>
/// Прикрепляется к UI-элементам (кнопки, слоты) для автовоспроизведения звуков.
/// На наведение и на клик.
/// </summary>
public class UIAudioTrigger : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        UIAudioManager.Instance?.PlayHover();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        UIAudioManager.Instance?.PlayClick();
    }
}
