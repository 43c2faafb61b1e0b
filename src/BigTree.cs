using UnityEngine;
/// <summary>
/// 树
/// </summary>
public class BigTree : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
