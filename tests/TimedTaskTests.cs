/*
 * Checks TimedTaskManager scheduling by driving it with a fake clock in 0.01 s ticks and recording
 * the time and level of each callback. The tests cover first-delay timing, level spacing inside a
 * series, series spacing, endless series with removal, and slot reuse with pool growth.
 */
using System.Collections.Generic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TimedTaskTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with an empty manager, an
    /// empty record list and a clock at zero.
    /// </summary>
    private readonly TimedTaskManager _manager = new TimedTaskManager(null);
    private readonly List<(float time, int level)> _fired = new List<(float, int)>();
    private float _now;

    private int Add(float firstDelay, int series = 1, float seriesInterval = 0, int levels = 1, float levelInterval = 0, float levelOffset = 0) =>
        _manager.AddTimeTask(level => _fired.Add((_now, level)), firstDelay, series, seriesInterval, 0, levels, levelInterval, levelOffset);

    private void RunUntil(float end)
    {
        // The half-step tolerance absorbs float drift so the clock stops at about end rather than
        // one tick past it; RunUntil(1f) from zero ticks last at about 1.00.
        while (_now < end - 0.005f)
        {
            _now += 0.01f;
            _manager.Tick(_now);
        }
    }

    [Fact]
    public void FirstDelayMustBeExceededAndARunOfOneFiresOnce()
    {
        Add(1f, TaskExecutor.RunningType.OnceInSpecifiedTime);
        RunUntil(1f);
        Assert.Empty(_fired);
        RunUntil(5f);
        Assert.Single(_fired);
        // Nothing fires at exactly 1.00; the first tick past the delay, 1.01, does.
        Assert.Equal(1.01f, _fired[0].time, 2);
    }

    [Fact]
    public void LevelsWithinASeriesAreSpacedByAGrowingGap()
    {
        Add(0f, levels: 3, levelInterval: 1f, levelOffset: 0.5f);
        RunUntil(10f);
        Assert.Equal(new[] { 1, 2, 3 }, _fired.ConvertAll(f => f.level));
        // Gaps grow by levelOffset per level, 1 s then 1.5 s, giving 0, 1 and 2.5.
        Assert.Equal(new[] { 0f, 1f, 2.5f }, _fired.ConvertAll(f => (float)System.Math.Round(f.time, 1)));
    }

    [Fact]
    public void EachSeriesStartsItsIntervalAfterThePreviousOneBegan()
    {
        Add(0f, series: 2, seriesInterval: 5f, levels: 3, levelInterval: 1f);
        RunUntil(20f);
        // The second series starts 5 s after the first began at 0, not after its last level at 2.
        Assert.Equal(new[] { 0f, 1f, 2f, 5f, 6f, 7f }, _fired.ConvertAll(f => (float)System.Math.Round(f.time, 1)));
    }

    [Fact]
    public void ASeriesCountOfMinusOneRepeatsUntilRemoved()
    {
        int id = Add(0f, series: -1, seriesInterval: 1f);
        RunUntil(3.5f);
        // The task fires at about 0, 1, 2 and 3 before 3.5.
        Assert.Equal(4, _fired.Count);
        _manager.RemoveSecondBasedTimeTask(id);
        RunUntil(10f);
        Assert.Equal(4, _fired.Count);
    }

    [Fact]
    public void AFinishedSlotIsReusedAndAFullPoolGrows()
    {
        int first = Add(0f);
        RunUntil(0.1f);
        // The finished task's slot is handed out again.
        Assert.Equal(first, Add(0f));
        for (int i = 1; i < 256; i++) Add(100f);
        // With 256 tasks live, the next task gets index 256, so the pool grew, and the reused slot
        // is still running.
        Assert.Equal(256, Add(100f));
        Assert.True(_manager.GetSecondBasedTimedTaskByIndex(first).IsRunning);
    }
}
