/*
 * Enables the continue button only when GameSaveSystem reports a save. A click sets
 * GameSaveManager's load flag and then loads the Dungeon scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Кнопка "Продолжить" в главном меню.
/// Интерактивна, только если на диске существует сохранение.
/// </summary>
[RequireComponent(typeof(Button))]
public class ContinueButton : MonoBehaviour
{
    private Button _button;

    private void Start()
    {
        _button = GetComponent<Button>();
        if (_button == null)
            return;

        // Read once at Start; a save created later does not enable the button.
        _button.interactable = GameSaveSystem.HasSave;
        _button.onClick.AddListener(OnContinueClicked);
    }

    private void OnDestroy()
    {
        if (_button != null)
            _button.onClick.RemoveListener(OnContinueClicked);
    }

    private void OnContinueClicked()
    {
        // The flag is set before LoadScene, so it is already in place when the scene loads.
        GameSaveManager.ShouldLoadSave = true;
        SceneManager.LoadScene("Dungeon");
    }
}
