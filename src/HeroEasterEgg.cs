/*
 * Fires the EasterEgg animator trigger when this object is clicked, and caps the frame rate at 60
 * on Awake.
 */
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// ПАСХАЛКА ИИ.
/// </summary>
public class HeroEasterEgg : MonoBehaviour
{
    private static readonly int EasterEgg = Animator.StringToHash("EasterEgg");

    [SerializeField]
    private Animator animator;

    private void Awake()
    {
        Application.targetFrameRate = 60;
    }

    private void Update()
    {
        // Only the nearest raycast hit counts, and it must be this exact component, so clicks on
        // objects in front are ignored.
        if (Mouse.current.leftButton.wasPressedThisFrame)
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Mouse.current.position.ReadValue()),
                    out RaycastHit hit))
                if (hit.collider.TryGetComponent<HeroEasterEgg>(out HeroEasterEgg egg) && egg == this)
                    animator.SetTrigger(EasterEgg);
    }
}
