using UnityEngine;

/// <summary>
/// Тряска камеры. Пока только регистрируется в GameLifetimeScope.
/// </summary>
public class CameraShaker : MonoBehaviour
{
}
