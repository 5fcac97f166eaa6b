using UnityEngine;

/// <summary>
/// Animation-event relay for the splash and loading screens.
/// </summary>
public class SceneController : MonoBehaviour
{
    public SceneManager sceneManager;

   public void ShowLoading()
    {
        sceneManager.ShowLoading();
        sceneManager.init();
    }

    /// <summary>
    /// Marks the menu ready and starts the title intro; Update shows the menu only once music has
    /// also loaded.
    /// </summary>
    public void ShowMain()
    {
        sceneManager.ShowMain();
        sceneManager.GameStart();
    }

   

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
