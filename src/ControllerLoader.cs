using UnityEngine;

/// <summary>
/// Пустой объект-заглушка
/// </summary>
public class ControllerLoader : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
}
