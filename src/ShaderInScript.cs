using UnityEngine;


/// <summary>
/// Slow-motion effect over the ball; animation events on its clips call the SHADER methods.
/// </summary>
public class ShaderInScript : MonoBehaviour
{
    [SerializeField]
    ball ball;
    [SerializeField]
    ShaderOutScript ShaderOut;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void slow()
    {
        // Slow motion starts only while the ball is leaving and not excluded by NoSlow.
        if (!ball.NoSlow && ball.isLeaving)
        {
            SHADER_ON();
            ball.gameManager.SlowMotionOn();
            ball.gameManager.CameraNegativeOn();
        }

    }

    public void SHADER_ON()//슬로우 모션
    {
        GetComponent<Animator>().Play("Eff_shader_diffusion_in");
    }

    public void SHADER_CHECK()//슬로우 모션 상태에서 Outside 들어옴
    {
        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<Animator>().Play("Eff_shader_diffusion_check");
    }

    /// <summary>
    /// End of the diffusion clip: hides the sprite and ends the touch unless the ball already went
    /// down.
    /// </summary>
    public void SHADER_OFF()//슬로우 모션 상태에서 Outside 들어옴
    {
        GetComponent<SpriteRenderer>().enabled = false;
        if(!ball.hasDown)
        ball.TouchEnd();

    }


    /// <summary>
    /// Called from a clip to hand over to the outer effect.
    /// </summary>
    public void SHADER_OUT_ON()
    {
        ShaderOut.SHADER_ON();
    }
}
