/*
 * Button handlers that load the game scene or the main menu by name, or quit the application.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class MenuButtonScript : MonoBehaviour
{
    public void LoadLevel()
    {
        SceneManager.LoadScene(sceneName: "MapBuilding");
    }

    public void MainMenu()
    {
        SceneManager.LoadScene(sceneName: "MainMenu");
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
