/// <summary>
/// What the game is doing now; GameManager sets the time scale from it.
/// </summary>
public enum GameRunState
{
    Null,
    NormalRunning,
    Pause,
    Listening
}
