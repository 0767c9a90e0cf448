/*
 * Forwards clicks on the required Button to a HealShopUI, toggling it via ToggleFromUI; the target
 * comes from the inspector or a scene search.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class HealButton : MonoBehaviour
{
    [SerializeField]
    private HealShopUI healShopUI;
    [SerializeField]
    private bool autoSubscribe = true;

    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        if (healShopUI == null)
        {
            healShopUI = FindAnyObjectByType<HealShopUI>();
        }
    }

    private void Start()
    {
        // With autoSubscribe off no listener is added, so the public handler runs only when
        // invoked or bound elsewhere.
        if (!autoSubscribe)
        {
            return;
        }

        if (_button == null)
        {
            return;
        }

        _button.onClick.AddListener(OnHealButtonClicked);
    }

    private void OnDestroy()
    {
        // Repeats Start's checks so it removes only the listener Start added.
        if (!autoSubscribe)
        {
            return;
        }

        if (_button == null)
        {
            return;
        }

        _button.onClick.RemoveListener(OnHealButtonClicked);
    }

    public void OnHealButtonClicked()
    {
        // Searches again at click time in case none existed during Awake.
        if (healShopUI == null)
        {
            healShopUI = FindAnyObjectByType<HealShopUI>();
        }

        if (healShopUI == null)
        {
            Debug.LogWarning("[HealButton] HealShopUI не найден в сцене.", this);
            return;
        }

        healShopUI.ToggleFromUI();
    }
}
