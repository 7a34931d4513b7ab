using UnityEngine;

/// <summary>
/// The area attack: shown at the crucifix for the attack duration, it damages each enemy it touches.
/// </summary>
public class PlayerAOEAttackHelper : MonoBehaviour
{
    [SerializeField] private float _damage;

    private PlayerCharacterBehaviour _playerCharacterBehaviourReference;
    private Transform _crucifixTransform;

    public void Initial(PlayerCharacterBehaviour playerCharacterBehaviour, Transform crucifixTransform)
    {
        _playerCharacterBehaviourReference = playerCharacterBehaviour;
        _crucifixTransform = crucifixTransform;
    }

    public void ActiveThis()
    {
        transform.position = _crucifixTransform.position;
        gameObject.SetActive(true);
        GameManager.TimedTaskManagerInstance.AddTimeTask((i) =>
        {
            gameObject.SetActive(false);
        }, _playerCharacterBehaviourReference.GetPlayerModel().Spell_AoeAttackDuration, TaskExecutor.RunningType.OnceInSpecifiedTime);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        EnemyBase enemy = other.GetComponent<EnemyBase>();
        if (enemy != null)
        {
            enemy.TakeTrueDamage(_damage);
        }
    }
}
