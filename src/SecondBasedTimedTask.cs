/*
 * One reusable scheduled task that calls its callback in series, each series made of several
 * levels. Init sets the first due time. Each Tick past that time fires one level, advances the
 * level and series counters and moves the next due time forward. IsRunning turns false when all
 * series have fired, when the callback is null at a due time, or when RemoveTask is called.
 */
using UnityEngine;
using UnityEngine.Events;

//顾名思义，基于秒 类型 的计时器
public class SecondBasedTimedTask
{
    public int TaskID;
    public bool IsRunning;

    private UnityAction<int> _selfUnityAction;
    private int _allSeriesCount;
    private float _perSeriesBaseInterval;
    private float _perSeriesOffsetTime;
    private int _levelPerSeries;
    private float _perLevelBaseInterval;
    private float _perLevelOffsetTime;

    private float _nextLevelOccurTime;
    private int currentLevel;
    private int currentSeries;

    public SecondBasedTimedTask(int taskId)
    {
        TaskID = taskId;
    }

    //返回该计时器的标号
    public int Init(UnityAction<int> callback, float currentTime, int allSeriesCount, float perSeriesBaseInterval, float firstDelay = 0, float perSeriesOffsetTime = 0,
                    int levelPerSeries = 1, float perLevelBaseInterval = 0, float perLevelOffsetTime = 0)
    {
        // Returns the task ID unchanged. An allSeriesCount of -1 repeats the series forever, and
        // the callback receives the level number starting from 1.
        IsRunning = true;
        _selfUnityAction = callback;
        _nextLevelOccurTime = currentTime + firstDelay;
        _allSeriesCount = allSeriesCount;
        _perSeriesBaseInterval = perSeriesBaseInterval;
        _perSeriesOffsetTime = perSeriesOffsetTime;
        _levelPerSeries = levelPerSeries;
        _perLevelBaseInterval = perLevelBaseInterval;
        _perLevelOffsetTime = perLevelOffsetTime;

        currentLevel = 1;
        currentSeries = 1;
        return TaskID;
    }

    public void Tick(float currentTime)
    {
        // The comparison is strict and each call fires at most one level, so if one frame jumps
        // past several due times, they fire one per tick on later ticks.
        if (currentTime > _nextLevelOccurTime)
        {
            if (_selfUnityAction == null)
            {
                IsRunning = false;
                return;
            }

            _selfUnityAction.Invoke(currentLevel);
            currentLevel++;

            if (currentLevel > _levelPerSeries)
            {
                currentLevel = 1;
                currentSeries++;
                if (_allSeriesCount == -1)
                {
                    // The gap between series is measured from the start of the previous series:
                    // the intervals within a series, summed as an arithmetic series, are taken
                    // off. For example, with level base 1, offset 0.5, three levels and series
                    // base 5, levels fire after 1, 2 and 3.5, and 3.5 + 5 − 2.5 puts the next
                    // series at 6.
                    _nextLevelOccurTime += _perSeriesBaseInterval + (currentSeries - 2) * _perSeriesOffsetTime -
                                           (_perLevelBaseInterval + (_perLevelBaseInterval +
                                            (_levelPerSeries - 2) * _perLevelOffsetTime)) * (_levelPerSeries - 1) / 2f;
                    return;
                }
                else
                {
                    if (currentSeries > _allSeriesCount)
                    {
                        IsRunning = false;
                        return;
                    }

                    _nextLevelOccurTime += _perSeriesBaseInterval + (currentSeries - 2) * _perSeriesOffsetTime -
                                           (_perLevelBaseInterval + (_perLevelBaseInterval +
                                            (_levelPerSeries - 2) * _perLevelOffsetTime)) * (_levelPerSeries - 1) / 2f;
                    return;
                }
            }
            else
            {
                // currentLevel has already been increased, so after level 1 the wait is the base
                // interval, and after level 2 it is the base plus one offset.
                _nextLevelOccurTime += _perLevelBaseInterval + (currentLevel - 2) * _perLevelOffsetTime;
                return;
            }
        }
    }

    //这里只是把所有的标记位都置为false，但是并没有把这个实例从List中移除
    public void RemoveTask()
    {
        IsRunning = false;
    }


}
