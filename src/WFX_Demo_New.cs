using UnityEngine;

/// <summary>
/// Effects demo: spawns the chosen example effect.
/// </summary>
public class WFX_Demo_New : MonoBehaviour
{
    public GameObject[] ParticleExamples;
    public int exampleIndex;

    /// <summary>
    /// Makes an instance of the chosen effect; the caller places it.
    /// </summary>
    public GameObject spawnParticle()
    {
        if (ParticleExamples == null || ParticleExamples.Length == 0)
        {
            return null;
        }

        // The index wraps, so any value picks an example.
        int idx = Mathf.Abs(exampleIndex) % ParticleExamples.Length;
        GameObject particles = (GameObject)Instantiate(ParticleExamples[idx]);
        particles.SetActive(true);
        return particles;
    }
}
