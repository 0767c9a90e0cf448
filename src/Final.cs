/*
 * Loads the scene named Final when a collider carrying ThirdPersonController enters this object's
 * trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Final : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {

        if (other.TryGetComponent<ThirdPersonController>(out _))
        {
            SceneManager.LoadScene("Final");
            
        }
    }
}
