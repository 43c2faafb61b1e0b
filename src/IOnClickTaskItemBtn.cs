/// <summary>
/// What a task row's button calls on its list: ToRun goes to do the task, ToReceive claims its
/// reward.
/// </summary>
public interface IOnClickTaskItemBtn
{
    void ToRun(JSONObject taskInfo);
    void ToReceive(JSONObject taskInfo);
}
