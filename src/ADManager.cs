/*
 * Each frame, confines the attached camera's viewport to the screen's bottom tenth.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ADManager : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        GetComponent<Camera>().rect = new Rect(0, 0, 1, 0.1f);
    }
}
