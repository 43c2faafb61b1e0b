using UnityEngine;

namespace GameData
{
    /// <summary>
    /// 果实的基类，Apple 继承它。
    /// </summary>
    public class Fruit : MonoBehaviour
    {
    }
}
