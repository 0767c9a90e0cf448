/*
 * Wires the Button on the same GameObject to Application.Quit. The button is fetched in Awake, the
 * listener is added in Start and removed on destroy, and nothing is wired if there is no Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitButton : MonoBehaviour
{
    Button quitButton;

    private void Awake()
    {
        quitButton = GetComponent<Button>();
    }

    private void Start()
    {
        if (quitButton != null)
            quitButton.onClick.AddListener(QuitGame);
    }

    private void OnDestroy()
    {
        if (quitButton != null)
            quitButton.onClick.RemoveListener(QuitGame);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
