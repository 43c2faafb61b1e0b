/*
 * Holds the two Text references of the water pool tip panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaterHoleTips : MonoBehaviour
{
    public Text waterNumText;//水的数量
    public Text timeText;
}
