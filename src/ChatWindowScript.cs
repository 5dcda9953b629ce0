/*
 * A chat window that its back button closes by destroying itself. OpenChatWithUser records a
 * friend id that GetChatToOpen returns, and the value stays -1 until one is given.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatWindowScript : MonoBehaviour
{
    public Button BackButton;
    int ChatToOpen = -1;
    AudioSource UIAudioSource;

    void Awake()
    {
        // Needs an object tagged UIAudioSource that has an AudioSource; otherwise this line fails.
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }

    public void PlayUISound()
    {
        UIAudioSource.Play();
    }

    // Use this for initialization
    void Start()
    {
        BackButton.onClick.AddListener(OnBackButtonClick);
    }

    void OnBackButtonClick()
    {
        Destroy(gameObject);
    }

    public void OpenChatWithUser(int friend_id)
    {
        ChatToOpen = friend_id;
    }

    public int GetChatToOpen()
    {
        return ChatToOpen;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
