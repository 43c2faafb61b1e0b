using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab strip: btnTabs are the tabs, in order, and the current tab is the one that cannot be
/// clicked. changeListener is asked before a switch and may refuse it, which keeps the current
/// tab.
/// </summary>
public class TabHead : MonoBehaviour
{
    public Button[] btnTabs;
    public Func<int, bool> changeListener;

    private void OnEnable()
    {
        for (int i = 0; i < btnTabs.Length; i++)
        {
            int idx = i;
            btnTabs[i].onClick.AddListener(() => ChangeTab(idx));
        }
        StartCoroutine(ShowFirstTab());
    }

    private void OnDisable()
    {
        foreach (Button tab in btnTabs)
        {
            tab.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Waits for the end of the frame so that the owner has set changeListener in its Start.
    /// </summary>
    private IEnumerator ShowFirstTab()
    {
        yield return new WaitForEndOfFrame();
        ChangeTab(0);
    }

    private void ChangeTab(int idx)
    {
        if (changeListener != null && !changeListener(idx))
        {
            return;
        }
        for (int i = 0; i < btnTabs.Length; i++)
        {
            btnTabs[i].interactable = i != idx;
        }
    }
}
