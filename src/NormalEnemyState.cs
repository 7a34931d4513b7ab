public enum NormalEnemyState
{
    Idle,
    Chasing,
    Attacking,
    Waiting,
    HangUp
}
