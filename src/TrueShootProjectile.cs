using UnityEngine;

/// <summary>
/// A true-shot spell: flies like the normal shot and deals the damage set on its prefab.
/// </summary>
public class TrueShootProjectile : NormalShootProjectile
{
    [SerializeField] private float _damage;

    protected override void HitEnemy(EnemyBase enemy)
    {
        enemy.TakeTrueDamage(_damage);
    }
}
