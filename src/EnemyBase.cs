/*
 * Base class for enemies: health sits behind a property that deactivates and destroys the enemy
 * once health falls below 0.001, and subclasses override the two damage hooks.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class EnemyBase : MonoBehaviour
{
    protected static readonly string playerTagStr = "Player";

    [SerializeField] private float selfHealthPower;
    public float SelfHealthPower
    {
        get => selfHealthPower;
        set
        {
            selfHealthPower = value;
            if (selfHealthPower < 0.001f)
            {
                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }
    }

    public virtual void TakeFakeDamage() { }
    public virtual void TakeTrueDamage(float damage) { }
}
