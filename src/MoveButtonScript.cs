using UnityEngine;

/// <summary>
/// Обработка воспроизведения звука для кнопки движения
/// </summary>
public class MoveButtonScript : MonoBehaviour
{
    public AudioClip MoveBtnSfx;

    private AudioSource UIAudioSource;

    /// <summary>
    /// Первичная подготовка компонента
    /// </summary>
    void Awake()
    {
        // Needs an object tagged "UIAudioSource" with an AudioSource present in the scene when
        // this object wakes.
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }

    /// <summary>
    /// Воспроизвести звук
    /// </summary>
    public void PlayUISound()
    {
        // PlayOneShot lets presses overlap without cutting off a sound that is still playing.
        UIAudioSource.PlayOneShot(MoveBtnSfx);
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
