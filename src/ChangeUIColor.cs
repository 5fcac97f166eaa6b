using UnityEngine;

public class ChangeUIColor : MonoBehaviour
{
    /// <summary>
    /// The name must match an Animator state, otherwise nothing plays.
    /// </summary>
    public void Play(string str)
    {
        GetComponent<Animator>().Play(str);
    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
