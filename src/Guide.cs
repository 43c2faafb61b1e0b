using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial mask: it darkens the screen except for a hole over the step's target.
/// </summary>
public class Guide : MonoBehaviour
{
    public Image hole;

    /// <summary>
    /// Puts the hole over target, at its position and size. step is the tutorial step the target
    /// belongs to.
    /// </summary>
    public void ShowHelp(int step, Image target)
    {
        hole.transform.position = target.transform.position;
        hole.rectTransform.sizeDelta = target.rectTransform.sizeDelta;
    }
}
