using UnityEngine;

public class MyToggleGroup:MonoBehaviour
{
  public MyToggle[] myToggleArray;

  //查找开关状态为ison为true的对象
    public MyToggle GetIsOnToggle()
    {
        for (int i = 0; i < myToggleArray.Length; i++)
        {
            if (myToggleArray[i].IsOn == true)
            {
                return myToggleArray[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Turning mt off turns on the first other toggle that is off, so one toggle stays on.
    /// </summary>
    public void CancelToggle(MyToggle mt)
    {
        for (int i = 0; i < myToggleArray.Length; i++)
        {
            if (myToggleArray[i] != mt)
            {
                // The checks stop recursion: a toggle already in the target state is not set
                // again, and only one toggle is turned on, so the setter callbacks end.
                if (myToggleArray[i].IsOn == false)
                {
                    myToggleArray[i].IsOn = true;
                    return;
                }
            }
        }
    }

    public void SelectToggle(MyToggle mt)
    {
        for (int i = 0; i < myToggleArray.Length; i++)
        {
            if (myToggleArray[i] != mt)
            {
                if (myToggleArray[i].IsOn == true)
                    myToggleArray[i].IsOn = false;
            }
        }
    }
}
