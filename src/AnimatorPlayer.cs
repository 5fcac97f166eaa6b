/*
 * Keeps each started instance's Animator on the state named "theme" plus a shared theme string.
 * Static Play raises a shared flag, every instance restarts that state once, and shared counters
 * lower the flag after all have done so.
 */
using UnityEngine;

public class AnimatorPlayer : MonoBehaviour
{
    public static bool PlayUI;
    public bool play;
    private string playedTheme;

    public static string theme;

    /// <summary>
    /// Count of instances whose Start has run, used as the target for PlayedNum.
    /// </summary>
    public static int num;
    public static int PlayedNum;

    public static float NoramlizedTime;

    void Start()
    {
        num++;
    }

    void Update()
    {
        if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime > 1 && !GetComponent<Animator>().IsInTransition(0))
        {
            NoramlizedTime = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
        else if (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime <= 1 || GetComponent<Animator>().IsInTransition(0))
        {
            // Until a state runs past its end, the theme state is replayed at the last recorded
            // shared time.
            GetComponent<Animator>().Play("theme" + theme, -1,NoramlizedTime);
        }
        if (PlayUI)
        {
            play = true;
        }
        if (play == true)
        {
            ChangeUIColor(theme);
            play = false;
            PlayedNum++;
        }
        // With num at 3, the third instance to respond brings PlayedNum to 3, lowers PlayUI and
        // resets the count.
        if (PlayedNum == num)
        {
            PlayUI = false;
            PlayedNum = 0;
        }
    }
    public static void Play()
    {
        PlayUI = true;
    }
    public static void SetTheme(string thmeme)
    {
        theme = thmeme;
    }
    public void ChangeUIColor(string theme)
    {
        playedTheme = theme;
        // Toggling the Animator off and on resets it before the state replays from its start.
        GetComponent<Animator>().enabled = false;
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().Play("theme" + theme);
    }
}
