using UnityEngine;
using UnityEngine.SceneManagement;

public class Final : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {

        ThirdPersonController controller;
        if (other.TryGetComponent<ThirdPersonController>(out controller))
        {
            SceneManager.LoadScene("Final");
            
        }
    }
}
