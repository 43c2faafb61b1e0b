using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While enabled, a click makes the button on this object not interactable for interval seconds,
/// so it cannot fire twice in a row.
/// </summary>
public class ButtonClickInterval : MonoBehaviour
{
    public float interval = 1f;

    private Button button;

    private void OnEnable()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(OnClick);
    }

    private void OnClick()
    {
        button.interactable = false;
        LeanTween.delayedCall(gameObject, interval, () =>
        {
            // A button greyed out meanwhile (this component disabled with it) stays greyed.
            if (enabled)
            {
                button.interactable = true;
            }
        });
    }
}
