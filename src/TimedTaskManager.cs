/*
 * A pool of SecondBasedTimedTask objects that GameManager's Update drives. Tick stores the time
 * and passes it to every running task. AddTimeTask starts the first idle task, or adds a new one
 * when all are busy, and returns its index. Removing a task marks it idle so a later AddTimeTask
 * can reuse it. A task's ID equals its list index, because both the constructor and the growth
 * path create it with the current count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//全局计时器管理
public class TimedTaskManager
{
    //timerlist可以执行各种计时任务，实质上是个对象池
    private List<SecondBasedTimedTask> SecondBasedTimedTaskList;

    //这里 记录的是从游戏运行开始 到现在的【秒】
    private float _currentTime;

    //此处为记录当前【帧的数量】

    private int _currentFrameCount;

    /// <summary>
    /// 计时管理器构造函数
    /// </summary>
    /// <param name="gameManagerRef">GameManager用于协程控制</param>
    public TimedTaskManager(GameManager gameManagerRef)
    {
        SecondBasedTimedTaskList = new List<SecondBasedTimedTask>();

        //最多计时任务数量为256个，存入新的计时任务时必须按照这个标号定位
        for (int i = 0; i < 256; i++)
        {
            SecondBasedTimedTaskList.Add(new SecondBasedTimedTask(i));
        }
    }


    public void Tick(float currentTime)
    {
        // AddTimeTask uses this stored time as the start, so a new task's first delay counts from
        // the most recent Tick, not from the moment the task is added.
        _currentTime = currentTime;

        for (int i = 0; i < SecondBasedTimedTaskList.Count; i++)
        {
            if (SecondBasedTimedTaskList[i].IsRunning)
            {
                SecondBasedTimedTaskList[i].Tick(_currentTime);
            }
        }
    }

    /// <summary>
    /// 添加一个计时任务并执行
    /// </summary>
    /// <param name="callback">计时任务执行的函数</param>
    /// <param name="allSeriesCount">计时任务总共执行次数</param>
    /// <param name="perSeriesBaseInterval">计时任务执行轮次的基础间隔时间</param>
    /// <param name="firstDelay">计时任务第一轮次的间隔时间</param>
    /// <param name="perSeriesOffsetTime">计时任务的每轮执行次数附加的间隔时间</param>
    /// <param name="levelPerSeries">每轮执行函数的次数</param>
    /// <param name="perLevelBaseInterval">执行每次消息执行的时间间隔</param>
    /// <param name="perLevelOffsetTime">执行每轮计时任务相比上一轮次附加的时间</param>
    public int AddTimeTask(UnityAction<int> callback, float firstDelay, int allSeriesCount = 1,
                           float perSeriesBaseInterval = 0,
                           float perSeriesOffsetTime = 0, int levelPerSeries = 1, float perLevelBaseInterval = 0,
                           float perLevelOffsetTime = 0)
    {
        // The argument order here differs from Init, where firstDelay comes after
        // perSeriesBaseInterval; the call below passes them in Init's order.
        for (int i = 0; i < SecondBasedTimedTaskList.Count; i++)
        {
            if (SecondBasedTimedTaskList[i].IsRunning == false)
            {
                SecondBasedTimedTaskList[i].Init(callback, _currentTime, allSeriesCount, perSeriesBaseInterval,
                    firstDelay, perSeriesOffsetTime, levelPerSeries, perLevelBaseInterval, perLevelOffsetTime);
                // A stored ID names a slot, not a task: once the task finishes or is removed, the
                // slot goes to the next AddTimeTask, and the old ID then refers to that new task.
                return i;
            }
        }

        // The pool grows past its first 256 entries only when every task is running; the new
        // task's ID is the index where it is added.
        SecondBasedTimedTaskList.Add(new SecondBasedTimedTask(SecondBasedTimedTaskList.Count));
        SecondBasedTimedTaskList[SecondBasedTimedTaskList.Count - 1].Init(callback, 
                                                                          _currentTime, 
                                                                          allSeriesCount,
                                                                          perSeriesBaseInterval,
                                                                          firstDelay, 
                                                                          perSeriesOffsetTime,
                                                                          levelPerSeries,
                                                                          perLevelBaseInterval, 
                                                                          perLevelOffsetTime);
        return SecondBasedTimedTaskList.Count - 1;
    }

    public SecondBasedTimedTask GetSecondBasedTimedTaskByIndex(int index)
    {
        // An index outside the list throws ArgumentOutOfRangeException.
        return SecondBasedTimedTaskList[index];
    }

    public void RemoveSecondBasedTimeTask(int TaskId)
    {
        for (int i = 0; i < SecondBasedTimedTaskList.Count; i++)
        {
            if (SecondBasedTimedTaskList[i].TaskID == TaskId)
            {
                SecondBasedTimedTaskList[i].RemoveTask();
            }
        }
    }
}
