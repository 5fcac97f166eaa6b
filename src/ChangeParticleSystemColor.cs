using UnityEngine;

/// <summary>
/// Holds the ParticleSystem on the same object so other code can reach it through this field.
/// </summary>
public class ChangeParticleSystemColor : MonoBehaviour
{
    public ParticleSystem Particle;
    // Start is called before the first frame update
    void Start()
    {
        // Overwrites any reference assigned in the Inspector with this object's own component.
        Particle = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
