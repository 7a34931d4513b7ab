/*
 * Moves a spawned projectile in a straight line at a fixed speed along the direction
 * InitByInstantiate gives it; until that call it stays still.
 */
using UnityEngine;

public class LongDistanceEnemyShootProjectile : MonoBehaviour
{
    Vector3 _targetDirection;
    float _speedMultiplier;

    static PlayerCharacterBehaviour _playerCharacterBehaviourReference;

    public void InitByInstantiate(Vector3 direction, float speed)
    {
        _targetDirection = direction.normalized;
        _speedMultiplier = speed;
    }

    private void Update()
    {
        transform.position += Time.deltaTime * _speedMultiplier * _targetDirection;
    }
}
