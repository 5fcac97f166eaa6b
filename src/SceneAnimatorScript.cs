using UnityEngine;


/// <summary>
/// Animation-event relay: clips on the title animator call these so SceneManager steps run at set
/// frames of a clip.
/// </summary>
public class SceneAnimatorScript : MonoBehaviour
{
    public SceneManager SceneManager;
  
    public void StartGame2()
    {
        SceneManager.GameStart2();
    }

    public void StartGame3()
    {
        SceneManager.GameStart3();
    }

    public void ScreenOff()
    {
        SceneManager.ScreenOff();
    }

    /// <summary>
    /// Lets a clip freeze its final pose; GameStart and GameEnd switch the animator back on before
    /// playing.
    /// </summary>
    public void AnimatorOff()
    {
        SceneManager.SceneMain.GetComponent<Animator>().enabled = false;
    }

    public void AnimatorOn()
    {
        SceneManager.SceneMain.GetComponent<Animator>().enabled = true;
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
