/*
 * On each enable, the dialog grows from zero scale with an overshooting ease.
 */
using UnityEngine;

public class DialogEnterAnim : MonoBehaviour {
    void OnEnable() {
        transform.GetComponent<RectTransform>().localScale = Vector3.zero;
        LeanTween.scale (gameObject, new Vector3 (1f, 1f, 0), 0.5f).setEaseOutBack ();
	
		}
}
