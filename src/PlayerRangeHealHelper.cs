using UnityEngine;

/// <summary>
/// The heal area around the player: shown for the heal duration, it heals each patient it touches.
/// </summary>
public class PlayerRangeHealHelper : MonoBehaviour
{
    private PlayerCharacterBehaviour _playerCharacterBehaviourReference;

    public void Initial(PlayerCharacterBehaviour playerCharacterBehaviour)
    {
        _playerCharacterBehaviourReference = playerCharacterBehaviour;
    }

    public void ActiveThis()
    {
        gameObject.SetActive(true);
        GameManager.TimedTaskManagerInstance.AddTimeTask((i) =>
        {
            gameObject.SetActive(false);
        }, _playerCharacterBehaviourReference.GetPlayerModel().Spell_HealingDuration, TaskExecutor.RunningType.OnceInSpecifiedTime);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        PatientBehaviour patient = other.GetComponent<PatientBehaviour>();
        if (patient != null)
        {
            patient.TakeHealing();
        }
    }
}
