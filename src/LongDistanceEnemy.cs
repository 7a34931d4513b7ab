/**
 * ai行为逻辑对应.
 */

using UnityEngine;

public class LongDistanceEnemy : EnemyBase
{
    /// <summary>
    /// Update drives this through Idle → Chasing → Attacking → HangUp → Chasing or Idle; it starts
    /// at the enum's default value.
    /// </summary>
    private LongDistanceEnemyState _selfState;

    public bool IsInStiffMode = false;
    /// <summary>
    /// _stiffModeCounting is true while a restore task is pending, and _previousTaskID identifies
    /// that task so that a new hit can replace it.
    /// </summary>
    private bool _stiffModeCounting = false;
    private int _previousTaskID;

    [SerializeField] private GameObject[] _firePrefabArray;
    
    /// <summary>
    /// These fields are static, so the player lookup happens once and every ranged enemy shares it;
    /// the config reference is also shared but reassigned by each Start.
    /// </summary>
    static PlayerCharacterBehaviour _playerCharacterBehaviourReference;
    static LongDistanceEnemyConfig _longDistanceEnemyConfigReference;

    /// <summary>
    /// Holds the health captured in Start; the HP slider shows current health as a fraction of it.
    /// </summary>
    private float _rawHPLimit;
    private UnityEngine.UI.Slider _selfHPSlider;
    private Animator _selfAnimator;

    private bool _selfWalking;
    private bool _selfAttacking;
    /// <summary>
    /// Counts the seconds spent chasing since the last HangUp check; passing the attack cooldown
    /// fires the next shot.
    /// </summary>
    private float _timeIntervalAfterLastFire;
    
    void Start()
    {
        _rawHPLimit = SelfHealthPower;
        _selfHPSlider = GetComponentInChildren<UnityEngine.UI.Slider>(true);
        _selfHPSlider.gameObject.SetActive(true);
        
        if (_playerCharacterBehaviourReference == null)
        {
            _playerCharacterBehaviourReference =
                GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerCharacterBehaviour>();
        }

        _longDistanceEnemyConfigReference =
            GameManager.Instance.GameConfigurationSettingInstance
                .LongDistanceEnemyConfiguation;
        
        //Animation
        _selfAnimator = GetComponent<Animator>();
    }

    private void OnDisable()
    {
        if (_hangupCheckTaskID != -1)
        {
            // Cancels the pending HangUp check so its callback does not run on a disabled or
            // destroyed enemy; a HangUp still running when re-enabled queues a new one.
            GameManager.TimedTaskManagerInstance.RemoveSecondBasedTimeTask(_hangupCheckTaskID);
            _hangupCheckTaskID = -1;
        }
    }

    private void OnDestroy()
    {

        if (_hangupCheckTaskID != -1)
        {
            GameManager.TimedTaskManagerInstance.RemoveSecondBasedTimeTask(_hangupCheckTaskID);
        }
    }
    
    public override void TakeFakeDamage()
    {
        base.TakeFakeDamage();
        SelfHealthPower -= 0.1f;

        // Each hit removes 0.1 health through the property, which can destroy the enemy, and
        // freezes the AI. A repeat hit cancels the pending restore and schedules a new one, so
        // stiffness lasts from the latest hit: with a 1 s restore time, hits at 0 s and 0.6 s
        // release the enemy at 1.6 s.
        IsInStiffMode = true;
        if (_stiffModeCounting)
        {
            GameManager.TimedTaskManagerInstance.RemoveSecondBasedTimeTask(_previousTaskID);
            _previousTaskID = GameManager.TimedTaskManagerInstance.AddTimeTask(
                (level) =>
                {
                    //Action.
                    this.RestoreFromStiffMode();
                }
                , _longDistanceEnemyConfigReference.RestoreFromStiffTimeByNoramlAttack
            );
            _stiffModeCounting = true;
        }
        else
        {
            _previousTaskID = GameManager.TimedTaskManagerInstance.AddTimeTask(
                (level) =>
                {
                    //Action.
                    this.RestoreFromStiffMode();
                }
                , _longDistanceEnemyConfigReference.RestoreFromStiffTimeByNoramlAttack
            );
            _stiffModeCounting = true;
        }
    }

    public override void TakeTrueDamage(float damage)
    {
        base.TakeTrueDamage(damage);
        SelfHealthPower -= damage;
    }

    void Update()
    {
        // Refreshed on every frame, stiff or not; e.g. 3 of 10 health shows 0.3.
        _selfHPSlider.value = SelfHealthPower / _rawHPLimit;
        
        // While stiff, the state machine and the animator update are both skipped, so the animator
        // keeps its last Walking and Attacking values; an already queued HangUp check still fires.
        if (IsInStiffMode)
        {
            return; //Do Nothing.
        }
        
        UpdateAnimator();
        
        //AI.
        float distance = Vector2.Distance(transform.position, _playerCharacterBehaviourReference.transform.position);

        switch (_selfState)
        {
            case LongDistanceEnemyState.Idle:
                _selfWalking = false;
                _selfAttacking = false;
                // Entering Chasing restarts the shot timer, so the first shot comes one full
                // cooldown after the player is spotted.
                if (distance < _longDistanceEnemyConfigReference.LongDistanceEnemyChaseRange)
                {
                    _selfState = LongDistanceEnemyState.Chasing;
                    _timeIntervalAfterLastFire = 0f;
                }

                break;
            case LongDistanceEnemyState.Chasing:
                _selfWalking = true;
                _selfAttacking = false;
                
                ChasePlayer();
                _timeIntervalAfterLastFire += Time.deltaTime;
                // Chasing has no exit based on distance: the enemy keeps closing in until the
                // cooldown passes, and only the HangUp check can send it back to Idle.
                if (_timeIntervalAfterLastFire > _longDistanceEnemyConfigReference.LongDistanceAttackCD)
                {
                    _selfState = LongDistanceEnemyState.Attacking;
                }
                else
                {
                    //DoNothing;
                }

                break;
            case LongDistanceEnemyState.Attacking:
                _selfWalking = false;
                _selfAttacking = true;

                // Exactly one projectile is fired per Attacking frame, because the state changes
                // to HangUp in the same frame.
                FireAttackPlayer(_longDistanceEnemyConfigReference.LongDistanceEnemyFlySpeed);
                _selfState = LongDistanceEnemyState.HangUp;

                break;
            case LongDistanceEnemyState.HangUp:
                // The timer keeps counting here, but CheckHangUpEnd zeroes it. With a 2 s
                // cooldown, a player in range is shot about every 0.633 + 2 ≈ 2.63 s.
                _timeIntervalAfterLastFire += Time.deltaTime;
                // One check is queued on the first HangUp frame; it ends HangUp roughly 0.633 s
                // after firing.
                if (_hangupCheckTaskID != -1)
                {
                    break;
                }
                _hangupCheckTaskID = GameManager.TimedTaskManagerInstance.AddTimeTask(
                    (level) =>
                    {
                        // The ID is cleared before the destroyed-object check so the field never
                        // keeps a finished task's ID; Unity's overloaded == makes this == null
                        // true once the enemy is destroyed.
                        _hangupCheckTaskID = -1;
                        if (this == null)
                        {
                            return;
                        }
                        CheckHangUpEnd(level);
                    }
                    , 0.6333333f
                );

                break;
            case LongDistanceEnemyState.Waiting: //DoNothing.
                break;
        }
    }
    /// <summary>
    /// -1 means no HangUp check is queued; Update, OnDisable and OnDestroy all test for it.
    /// </summary>
    private int _hangupCheckTaskID = -1;

    private void CheckHangUpEnd(int level)
    {
        //检查属于自身的，
        float distance = Vector2.Distance(transform.position, _playerCharacterBehaviourReference.transform.position);
        // Distance is measured when the check fires, not when the shot was fired.
        _timeIntervalAfterLastFire = 0;
        if (distance < _longDistanceEnemyConfigReference.LongDistanceEnemyChaseRange)
        {
            _selfState = LongDistanceEnemyState.Chasing;
        }
        else
        {
            _selfState = LongDistanceEnemyState.Idle;
        }
    }

    protected void ChasePlayer()
    {
        // Moves at LongDistanceChaseSpeed units per second along the direction to the player,
        // using Translate with its default self-relative space.
        transform.Translate((_playerCharacterBehaviourReference.transform.position - transform.position).normalized *
                            (_longDistanceEnemyConfigReference.LongDistanceChaseSpeed * Time.deltaTime));
    }

    protected void FireAttackPlayer(float fireMoveSpeed = 10f)
    {
        // Random.Range with int arguments excludes the maximum, so any prefab in the array can be
        // chosen; the array must not be empty.
        var firePrefab = _firePrefabArray[Random.Range(0, _firePrefabArray.Length)];

        var fire = Instantiate(firePrefab,transform.position, Quaternion.identity);
        var controller = fire.GetComponent<LongDistanceEnemyShootProjectile>();
        // The direction is taken once at spawn, so the projectile flies straight toward where the
        // player was at that moment.
        controller.InitByInstantiate((_playerCharacterBehaviourReference.transform.position - transform.position).normalized,
            fireMoveSpeed);
        
        AudioManager.LongDistanceEnemyAttackAudio();
    }
    
    private void RestoreFromStiffMode()
    {
        IsInStiffMode = false;
        _stiffModeCounting = false;
    }
    
    private void OnDrawGizmos()
    {
        // The shared config is set only after some instance has run Start, so nothing is drawn
        // before play begins.
        if (_longDistanceEnemyConfigReference != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, _longDistanceEnemyConfigReference.LongDistanceEnemyAttackRange);
            Gizmos.DrawWireSphere(transform.position, _longDistanceEnemyConfigReference.LongDistanceEnemyChaseRange);
        }
    }
    
    private void OnCollisionStay2D(Collision2D other)
    {
        // Touching the player freezes this enemy's rigidbody position, and nothing in this class
        // lifts that constraint.
        if (other.collider.CompareTag(playerTagStr))
        {
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition; 
        }
        Debug.Log("locked");
    }

    private void UpdateAnimator()
    {
        _selfAnimator.SetBool("Walking",_selfWalking);
        _selfAnimator.SetBool("Attacking",_selfAttacking);
    }
}
