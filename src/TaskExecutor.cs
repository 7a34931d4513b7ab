/// <summary>
/// Run counts for TimedTaskManager.AddTimeTask.
/// </summary>
public static class TaskExecutor
{
    public static class RunningType
    {
        public const int OnceInSpecifiedTime = 1;
    }
}
