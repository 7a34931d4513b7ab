using UnityEngine;

/// <summary>
/// The player's shot: flies straight, and the first enemy it hits is damaged and ends it.
/// </summary>
public class NormalShootProjectile : MonoBehaviour
{
    private Vector3 _flyDirection;
    private float _flySpeed;

    public void SetByInstantiate(float speed, Vector2 direction)
    {
        _flySpeed = speed;
        _flyDirection = direction;
    }

    private void Update()
    {
        transform.position += Time.deltaTime * _flySpeed * _flyDirection;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        EnemyBase enemy = other.GetComponent<EnemyBase>();
        if (enemy != null)
        {
            HitEnemy(enemy);
            Destroy(gameObject);
        }
    }

    protected virtual void HitEnemy(EnemyBase enemy)
    {
        enemy.TakeFakeDamage();
    }
}
