using UnityEngine;


/// <summary>
/// Outer diffusion effect started by ShaderInScript; hidden again by an event at the end of its
/// clip.
/// </summary>
public class ShaderOutScript : MonoBehaviour
{
    [SerializeField]
    ball ball;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SHADER_ON()//슬로우 모션 상태에서 Outside 나감
    {
        GetComponent<SpriteRenderer>().enabled = true;
        GetComponent<Animator>().Play("Eff_shader_diffusion_out");
    }

    public void SHADER_OFF()//슬로우 모션 상태에서 Outside 나감
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }
}
