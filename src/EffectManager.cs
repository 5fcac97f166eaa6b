/*
 * Gives other code one place to trigger visual feedback. It toggles the visualizer object,
 * switches every UI animator to a theme state, and places and plays touch animations at a point.
 * It also plays or clears the title and danger particles and sets the achievement text. Apart from
 * scene references assigned in the inspector, it keeps no state.
 */
using UnityEngine;
using UnityEngine.UI;
public class EffectManager : MonoBehaviour
{
    [SerializeField] private GameObject Visualizer;
    public Animator[] UiColorAnimator;
    public Animator Eff_Touch_On;
    public Animator Eff_Touch_Off;
    public GameObject[] FallEffect;
    public Animator _Achieve;
    public ParticleSystem Eff_Title_Opening;
    public ParticleSystem Eff_Title_Lock_Off;
    public ParticleSystem Eff_Danger;
    public GameObject Eff_Danger_Object;
    public Text AchieveText;

    public void VisualizerOff()
    {
        Visualizer.SetActive(false);
    }

    public void VisualizerOn()
    {
        Visualizer.SetActive(true);
    }
    public void ChangeUIColor(string theme)
    {
        Debug.Log("changed");
        foreach (Animator ani in UiColorAnimator)
        {
            // For theme "2", each animator plays a state named "theme2", so every animator needs a
            // state with that name.
            ani.Play("theme" + theme);
        }
    }
    public void TouchOff(Vector3 point)
    {
        // Z is forced to 0 so the effect stays on its parent's plane whatever depth the input
        // point has.
        Eff_Touch_Off.transform.localPosition = new Vector3(point.x, point.y, 0);
        Eff_Touch_Off.GetComponent<Animation>().Play();
    }
    public void TouchOn(Vector3 point)
    {
        Eff_Touch_On.transform.localPosition = new Vector3(point.x, point.y, 0);
        Eff_Touch_On.GetComponent<Animation>().Play();
    }
    public GameObject getFallEffect(int theme)
    {
        // Themes are numbered from 1: theme 1 returns FallEffect[0], while theme 0 or a theme past
        // the array length throws.
        return FallEffect[theme-1];
    }
    public void Achieve()
    {
        _Achieve.Play("Eff_New_Score");
    }
    public void Opening()
    {
        Eff_Title_Opening.Play();
    }
    public void LockOff()
    {
        Eff_Title_Lock_Off.Play();
    }
    public void StopParticle()
    {
        Eff_Title_Opening.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        Eff_Title_Lock_Off.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    /// <summary>
    /// Hands the effect to the block component on the given object, not to the Eff_Danger particles
    /// that StopDanger clears.
    /// </summary>
    public void StartDanger(GameObject block)
    {
        block.GetComponent<block>().StartDanger();
    }
    public void StopDanger()
    {
        Eff_Danger.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    public void setAchieveText(string Text)
    {
        AchieveText.text = Text;
    }

    void Start()
    {
        

    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void ChangeColor()
    {

    }
}
