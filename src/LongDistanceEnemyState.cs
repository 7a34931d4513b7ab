public enum LongDistanceEnemyState
{
    Idle,
    Chasing,
    Attacking,
    HangUp,
    Waiting
}
