using UnityEngine;

/// <summary>
/// Holds no logic yet; both Unity callbacks are empty.
/// </summary>
public class SDKManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
