using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Menu button handlers; each scene name must match a scene in the build settings.
/// </summary>
public class MenuPrincipal : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Play()
    {
        SceneManager.LoadScene("Game");
    }

    public void QuitGame() {
        // Application.Quit has no effect in the editor, so the log shows the call was reached.
        Application.Quit();
        Debug.Log("Cerrando esta vaina");
    }

    public void Opciones() {
        SceneManager.LoadScene("Opciones");
    }

    public void Creditos()
    {
        SceneManager.LoadScene("Libreto");
    }

    public void BackMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
