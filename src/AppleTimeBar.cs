/*
 * Holds the countdown label and progress slider that Apple updates each tick.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppleTimeBar : MonoBehaviour
{

    public Text timeText;
    public Slider progressBar;

    void Start()
    {

    }

    public void SetTime(float s)
    {

    }

}
