/*
 * Runs delayed and repeating callbacks from one Update loop. Once and Loop build a Task. Like
 * Cancel and Clear, they change the shared list only at the end of the frame, through a coroutine,
 * so the list is never changed while Update walks it. OnDisable, by contrast, empties the list at
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 每帧统一处理计时任务
/// </summary>
public class Timer : MonoBehaviour
{
    public class Task
    {
        public bool isLoop;
        public float delay;
        public Action func;
        public float crtTime;
    }

    readonly List<Task> tasks = new List<Task>();

    private void OnDisable()
    {
        tasks.Clear();
    }

    /// <summary>
    /// 单次计时器
    /// </summary>
    /// <param name="func">回调</param>
    /// <param name="delay">延时秒数</param>
    /// <returns></returns>
    public Task Once(Action func, float delay)
    {
        var task = new Task()
        {
            isLoop = false,
            delay = delay,
            crtTime = 0,
            func = func
        };
        StartCoroutine(AddTask(task));
        return task;
    }

    /// <summary>
    /// 循环计时器
    /// </summary>
    /// <param name="func">回调</param>
    /// <param name="delay">延时秒数</param>
    /// <returns></returns>
    public Task Loop(Action func, float delay)
    {
        var task = new Task()
        {
            isLoop = true,
            delay = delay,
            crtTime = 0,
            func = func
        };
        StartCoroutine(AddTask(task));
        return task;
    }

    public void Cancel(Task task)
    {
        StartCoroutine(CancelTask(task));
    }

    public void Clear()
    {
        StartCoroutine(ClearTask());
    }

    /// <summary>
    /// A new task is first checked in the next frame's Update. A cancel also takes effect only at
    /// the end of the frame, so an Update earlier in that same frame can still fire the task.
    /// </summary>
    private IEnumerator AddTask(Task task)
    {
        yield return new WaitForEndOfFrame();  //Update后协程后执行
        tasks.Add(task);
    }

    private IEnumerator CancelTask(Task task)
    {
        yield return new WaitForEndOfFrame();  //Update后协程后执行
        tasks.Remove(task);
    }

    private IEnumerator ClearTask()
    {
        yield return new WaitForEndOfFrame();  //Update后协程后执行
        tasks.Clear();
    }

    void Update()
    {
        // Walking backwards keeps the indices valid when a finished one-shot task is removed.
        for (int i = tasks.Count - 1; i >= 0; i--)
        {
            var task = tasks[i];
            // A task fires at most once per frame. A one-shot task is removed after its callback.
            // A looping task keeps its overshoot: for example, delay 1, crtTime 0.98 and deltaTime
            // 0.05 fire the task and leave crtTime at 0.03.
            if (task.crtTime + Time.deltaTime >= task.delay)
            {
                task.func();
                if (!task.isLoop)
                {
                    tasks.Remove(task);
                }
                else
                {
                    //循环计时器，截掉延时时间，避免刷新时差带来JITTER
                    task.crtTime = task.crtTime + Time.deltaTime - task.delay;
                }
            }
            else
            {
                task.crtTime += Time.deltaTime;     //中间多余的时间不抛弃，累积起来，以达到精准计时
            }
        }
    }
}
