/*
 * Quits the player when DoExitGame is called; Application.Quit is ignored in the editor.
 */
using UnityEngine;

public class exitgame : MonoBehaviour
{

    public void DoExitGame()
    {
        Application.Quit();
    }
}
