using UnityEngine;
using UnityEngine.UI;

public class MyToggle : MonoBehaviour
{

    public MyToggleGroup toggleGroup;
    public Button btn;
    public bool isOn;
    public Image tickImage;
    // The key comes from the instance ID, which Unity does not keep across sessions, so a
    // stored value is found only for the same object instance. It is read on use, so IsOn set
    // before Start is stored under the same key that Start reads.
    private string key
    {
        get { return gameObject.GetInstanceID().ToString() + "isOn"; }
    }
    void Start()
    {

        //赋值
        if (!PlayerPrefs.HasKey(key))
        {
                // With no stored value the inspector isOn is applied through the setter, which
                // also saves it and updates the group.
                IsOn = isOn;
            return;
        }
        IsOn = Constant.IntToBool(PlayerPrefs.GetInt(key, Constant.BoolToInt(isOn)));
    }

    public bool IsOn
    {
        //属性
        get { return isOn; }
        //属性
        set
        {
            //记录值
            PlayerPrefs.SetInt(key, Constant.BoolToInt(value));
            isOn = value;
            // Turning one toggle on turns the others off and vice versa, so the group acts as a
            // two-way switch.
            if (isOn == true)
            {
                toggleGroup.SelectToggle(this);
                tickImage.gameObject.SetActive(true);
            }
            else
            {
                toggleGroup.CancelToggle(this);
                tickImage.gameObject.SetActive(false);
            }
        }
    }

}
