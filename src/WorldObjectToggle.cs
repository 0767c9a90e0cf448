/*
 * Turns one list of scene objects on and another off on activation, and can restore every listed
 * object to the state captured in Awake. Activate applies the switch only the first time, while
 * MarkActivated applies it again even when already activated. ResetToggle clears the flag and
 * restores the snapshot. resetOnDeath is only stored and exposed for other code to read.
 */
using UnityEngine;

public class WorldObjectToggle : MonoBehaviour
{
    [Header("Objects")]
    [Tooltip("Объекты, которые будут ВКЛЮЧЕНЫ при активации.")]
    [SerializeField] private GameObject[] objectsToEnable;
    [Tooltip("Объекты, которые будут ОТКЛЮЧЕНЫ при активации.")]
    [SerializeField] private GameObject[] objectsToDisable;

    [Header("Behaviour")]
    [Tooltip("Сбрасывать при смерти игрока (WorldResetter). false = состояние сохраняется до новой игры, как ключ.")]
    [SerializeField] private bool resetOnDeath = false;

    private bool[] _initialEnableStates;
    private bool[] _initialDisableStates;
    private bool _activated;

    public bool IsActivated => _activated;

    private void Awake()
    {
        // The snapshot arrays match the list lengths because ResetToggle reads them back by the
        // same index.
        _initialEnableStates = new bool[objectsToEnable?.Length ?? 0];
        _initialDisableStates = new bool[objectsToDisable?.Length ?? 0];

        if (objectsToEnable != null)
            for (int i = 0; i < objectsToEnable.Length; i++)
                _initialEnableStates[i] = objectsToEnable[i] != null && objectsToEnable[i].activeSelf;

        if (objectsToDisable != null)
            for (int i = 0; i < objectsToDisable.Length; i++)
                _initialDisableStates[i] = objectsToDisable[i] == null || objectsToDisable[i].activeSelf;
    }

    public void Activate()
    {
        if (_activated) return;
        _activated = true;
        ApplyState();
    }

    // Sets state without guard.
    public void MarkActivated()
    {
        // Objects changed since the first activation are forced back to the switched state.
        _activated = true;
        ApplyState();
    }

    public void ResetToggle()
    {
        // Clearing the flag lets a later Activate run again.
        _activated = false;

        if (objectsToEnable != null)
            for (int i = 0; i < objectsToEnable.Length; i++)
                if (objectsToEnable[i] != null) objectsToEnable[i].SetActive(_initialEnableStates[i]);

        if (objectsToDisable != null)
            for (int i = 0; i < objectsToDisable.Length; i++)
                if (objectsToDisable[i] != null) objectsToDisable[i].SetActive(_initialDisableStates[i]);
    }

    public bool ShouldResetOnDeath => resetOnDeath;

    private void ApplyState()
    {
        if (objectsToEnable != null)
            foreach (GameObject go in objectsToEnable)
                if (go != null) go.SetActive(true);

        if (objectsToDisable != null)
            foreach (GameObject go in objectsToDisable)
                if (go != null) go.SetActive(false);
    }
}
