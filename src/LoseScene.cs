/*
 * Loads the scene named MainMenu whenever Button_Back is called.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class LoseScene : MonoBehaviour
{
    public void Button_Back() 
    {
        // Single-mode load unloads the current scene; MainMenu must be in Build Settings.
        SceneManager.LoadScene("MainMenu");
    }
}
