using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

/// <summary>
/// Экранная кнопка взаимодействия и общий опрос взаимодействия: клавиша E
/// или нажатие этой кнопки в текущем кадре.
/// </summary>
public class MobileInputBridge : MonoBehaviour, IPointerDownHandler
{
    // Кадр последнего нажатия экранной кнопки
    private static int _interactPressedFrame = -1;

    public void OnPointerDown(PointerEventData eventData)
    {
        _interactPressedFrame = Time.frameCount;
    }

    public static bool IsInteractPressedThisFrame()
    {
        var keyboard = Keyboard.current;
        if (keyboard != null && keyboard.eKey.wasPressedThisFrame)
            return true;

        return _interactPressedFrame == Time.frameCount;
    }
}
