/*
 * Reloads the active scene by name, starting the simulation over.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class restart : MonoBehaviour {

    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
