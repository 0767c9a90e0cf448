/*
 * Turns Damaged events from a BattleEventBus into floating popups. StartListening subscribes
 * OnDamaged, which instantiates the prefab above the target with a random sideways shift and plays
 * the amount. StopListening disposes that subscription. SpawnLabel uses the same placement for
 * text labels.
 */
using R3;
using UnityEngine;

// Слушает EventBus и спавнит DamagePopup при срабатывании DamagedEvent.
public class DamagePopupSpawner : MonoBehaviour
{
    [Tooltip("Смещение спавна относительно позиции персонажа (обычно чуть выше головы)")]
    [SerializeField] private Vector3 spawnOffset = new Vector3(0f, 2f, 0f);
    [SerializeField] private GameObject popupPrefab;

    private SubscriptionBag _cd;

    public void StartListening(BattleEventBus bus)
    {
        // A new bag is created on each call, and disposing it in StopListening ends the Damaged
        // subscription.
        _cd = new SubscriptionBag();
        bus.Damaged.Subscribe(OnDamaged).AddTo(_cd);
    }

    public void StopListening()
    {
        // The null check lets this run before StartListening, or a second time, without error.
        _cd?.Dispose();
        _cd = null;
    }

    // Спавн произвольной плашки над целью (например, "Blocked").
    public void SpawnLabel(BattleEntity target, string text, Color? color = null)
    {
        if (popupPrefab == null || target == null) return;

        Vector3 pos = target.transform.position + spawnOffset;
        // Shifts x by up to 0.3 either way, so a target at (0,0,0) with the default offset gets a
        // popup between (-0.3,2,0) and (0.3,2,0).
        pos.x += Random.Range(-0.3f, 0.3f);

        GameObject obj = Instantiate(popupPrefab, pos, Quaternion.identity);
        DamagePopup popup = obj.GetComponent<DamagePopup>();
        if (popup is null) return;

        popup.PlayLabel(text, color ?? Color.yellow);
    }

    private void OnDamaged(DamagedEvent e)
    {
        if (popupPrefab == null)
        {
            Debug.LogError("[DamagePopupSpawner] popupPrefab не назначен!");
            return;
        }
        if (e.Target == null)
        {
            Debug.LogWarning("[DamagePopupSpawner] e.Target == null");
            return;
        }

        Debug.Log($"[DamagePopupSpawner] Спавн попапа -{e.Amount} над {e.Target.gameObject.name} @ {e.Target.transform.position + spawnOffset}");

        Vector3 pos = e.Target.transform.position + spawnOffset;
        pos.x += Random.Range(-0.3f, 0.3f);

        GameObject obj = Instantiate(popupPrefab, pos, Quaternion.identity);
        DamagePopup popup = obj.GetComponent<DamagePopup>();
        if (popup == null)
        {
            Debug.LogError("[DamagePopupSpawner] На prefab нет компонента DamagePopup!");
            return;
        }
        popup.Play(e.Amount);
    }
}
