using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayButton : MonoBehaviour
{
    private Button _button;

    void Start()
    {
        _button = GetComponent<Button>();
        if (_button != null)
            _button.onClick.AddListener(OnPlayClicked);
    }

    private void OnPlayClicked()
    {
        // Полный сброс сохранения
        GameSaveSystem.Clear();

        // Чистим все синглтоны явно
        CurrencyStorage.Instance?.Clear();
        InheritanceStorage.Instance?.Clear();
        WeaponUpgradeTracker.Instance?.ResetForNewLife();

        // Говорим GameSaveManager НЕ загружать
        GameSaveManager.ShouldLoadSave = false;

        // Показываем меню выбора оружия при входе в Dungeon
        WeaponSelectMenuUI.ShowOnNewGame = true;

        // Переходим в Dungeon
        SceneManager.LoadScene("Dungeon");
    }

    void OnDestroy()
    {
        if (_button != null)
            _button.onClick.RemoveListener(OnPlayClicked);
    }
}
