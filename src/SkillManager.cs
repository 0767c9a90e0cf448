using UnityEngine;

/// <summary>
/// Сервис навыков сцены. Пока только регистрируется в GameLifetimeScope.
/// </summary>
public class SkillManager : MonoBehaviour
{
}
