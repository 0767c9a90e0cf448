using UnityEngine;

// Маркер-компонент для поиска врагов.
public class EnemyTag : MonoBehaviour { }
