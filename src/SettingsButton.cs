/*
 * Shows or hides a settings panel on each button click, adding the handler in Start and removing
 * it in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsButton : MonoBehaviour
{
    public Button settingsButton;
    public GameObject settingsPanel;

    private void Awake()
    {
        // Falls back to a Button on the same GameObject when none is assigned.
        if (settingsButton == null) settingsButton = GetComponent<Button>();
    }

    private void Start()
    {
        settingsButton.onClick.AddListener(ToggleSettingsPanel);
    }

    private void OnDestroy()
    {
        settingsButton.onClick.RemoveListener(ToggleSettingsPanel);
    }

    public void ToggleSettingsPanel()
    {
        if (settingsPanel != null)
        {
            bool isActive = settingsPanel.activeSelf;
            settingsPanel.SetActive(!isActive);
        }
    }
}
