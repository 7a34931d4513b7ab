/*
 * A melee enemy patrols between its spawn point and a marker, chases the player once close, and
 * hits through a child collider switched on briefly after each attack starts. Update drives a
 * state machine from Idle to Chasing to a one-frame Attacking and then Waiting. GameManager's
 * timed tasks end the cooldown, each patrol rest and the hitbox window. TakeFakeDamage freezes the
 * AI in a stiff mode that a timed task lifts, and health goes through EnemyBase's property, which
 * destroys the enemy near zero. On each active frame the animator gets facing and main movement
 * axis from the position change, and a slider shows health against its starting value.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class NormalCommonEnemy : EnemyBase
{
    /// <summary>
    /// Shown in the Odin inspector. Update moves it Idle → Chasing → Attacking → Waiting → Chasing,
    /// and back to Idle when the player gets beyond the stop range.
    /// </summary>
    [ShowInInspector] private NormalEnemyState _selfState;
    private Animator _selfAnimator;
    public bool IsInStiffMode = false;
    private bool _stiffModeCounting = false;
    private int _previousTaskID;
    private CircleCollider2D _attackHomingTriggerReference;

    static PlayerCharacterBehaviour _playerCharacterBehaviourReference;
    static CommonEnemyConfig _commonEnemyConfigReference;

    /// <summary>
    /// These hold the IDs of the two pending hitbox tasks and are reset to -1 as each one runs;
    /// OnDisable cancels any that are still pending.
    /// </summary>
    private int _attackID1 = -1;
    private int _attackID2 = -1;
    
    //HP
    private float _HPRawLimit;
    private UnityEngine.UI.Slider _enemyHPSliderReference;
    
    //Anim
    private Vector3 _lastFramePosition;
    private static readonly string _xSpeedStr = "MoveX";
    private static readonly string _ySpeedStr = "MoveY";
    private static readonly string _attackStr = "Attack";
    private Vector3 _positionDiff;
    /// <summary>
    /// Only the sign of x changes, which mirrors the animator's object left or right at a fixed 0.1
    /// scale.
    /// </summary>
    private Vector3 _targetScale = new Vector3(0.1f,0.1f,0.1f);
    
    //old
    public GameObject _rightDes;
    /// <summary>
    /// Patrol endpoints: _leftPosition is the spawn point and _rightPosition is captured from
    /// _rightDes in Start, so moving _rightDes afterwards does not change the patrol.
    /// </summary>
    Vector3 _leftPosition;
    Vector3 _rightPosition;
    public float speed;


    /// <summary>
    /// isMoveToRight picks the current endpoint. isToRest stays true until a 1 s rest is scheduled
    /// at an endpoint, which keeps it to one rest task per arrival.
    /// </summary>
    private bool isMoveToRight = true;
    private bool isToRest = true;
    private Vector3 direction;


    void Start()
    {
        if (_playerCharacterBehaviourReference == null)
        {
            _playerCharacterBehaviourReference =
                GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerCharacterBehaviour>();
        }

        _commonEnemyConfigReference = GameManager.Instance.GameConfigurationSettingInstance.CommonEnemyConfiguation;
        _selfAnimator = GetComponentInChildren<Animator>(true);
        _lastFramePosition = transform.position;

        // The hitbox child is found by name and kept inactive except during the window that
        // AttackPlayer schedules.
        _attackHomingTriggerReference = transform.Find("AttackHomingTrigger").GetComponent<CircleCollider2D>();
        _attackHomingTriggerReference.gameObject.SetActive(false);
        
        //Old 
        _leftPosition = transform.position;
        _rightPosition = _rightDes.transform.position;
        // Overrides any inspector value, so the patrol always runs at 1 unit per second.
        speed = 1f;
        
        //HP UI
        _HPRawLimit = SelfHealthPower;
        _enemyHPSliderReference = GetComponentInChildren<UnityEngine.UI.Slider>();
    }
    
    public override void TakeFakeDamage()
    {
        base.TakeFakeDamage();
        SelfHealthPower -= 0.1f;

        // Each hit costs 0.1 health and restarts the restore timer, so the enemy stays stiff until
        // RestoreFromStiffTimeByNoramlAttack seconds after the latest hit.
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
                , _commonEnemyConfigReference.RestoreFromStiffTimeByNoramlAttack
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
                , _commonEnemyConfigReference.RestoreFromStiffTimeByNoramlAttack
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
        // Recorded before any movement this frame, so UpdateAnimator sees only this frame's
        // motion.
        _lastFramePosition = transform.position;
        
        // Stiff frames skip movement, the animator and the HP slider; pending timed tasks, such as
        // the attack cooldown, still fire and can change _selfState.
        if (IsInStiffMode)
        {
            return; //Do Nothing.
        }
        
        
        //AI.
        float distance = Vector2.Distance(transform.position, _playerCharacterBehaviourReference.transform.position);
        switch (_selfState)
        {
            case NormalEnemyState.Idle:
                if (distance < _commonEnemyConfigReference.CommonEnemyChaseStartRange)
                {
                    _selfState = NormalEnemyState.Chasing;
                }
                // The patrol still moves on the frame that switches to Chasing.
                EnemyWander();
                break;
            case NormalEnemyState.Chasing:
                ChasePlayer();
                if (distance > _commonEnemyConfigReference.CommonEnemyStopChaseRange)
                {
                    _selfState = NormalEnemyState.Idle;
                }
                // Both checks run every frame; if the player is beyond the stop range and inside
                // the attack range at once, Attacking wins because it is assigned last.
                if (distance < _commonEnemyConfigReference.CommonEnemyAttackRange)
                {
                    _selfState = NormalEnemyState.Attacking;
                }
                break;
            case NormalEnemyState.Attacking:
                // Attacking lasts a single frame: it starts the attack, switches to Waiting and
                // schedules the return to Chasing after CommonAttackCD seconds.
                AttackPlayer();
                _selfState = NormalEnemyState.Waiting;
                GameManager.TimedTaskManagerInstance.AddTimeTask((level) =>
                {
                    _selfState = NormalEnemyState.Chasing;
                }, _commonEnemyConfigReference.CommonAttackCD);
                break;
            case NormalEnemyState.Waiting:
                // During the cooldown the enemy creeps toward the player at 5% of its move speed.
                ChasePlayer(0.05f);
                break;
            case NormalEnemyState.HangUp:
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        
        UpdateAnimator();

        _enemyHPSliderReference.value = SelfHealthPower / _HPRawLimit;
    }

    private void UpdateAnimator()
    {
        // This is the old position minus the new one, the reverse of the motion, so a negative x
        // means the enemy moved right: going from x 2.00 to 2.05 gives −0.05 and a mirrored scale
        // of −0.1.
        _positionDiff = _lastFramePosition - transform.position; 
        
        float xDiff = _positionDiff.x;
        float yDiff = _positionDiff.y;

        if (xDiff < 0)
        {
            _targetScale.x = -0.1f;
            _selfAnimator.transform.localScale = _targetScale;
        }
        else
        {
            _targetScale.x = 0.1f;
            _selfAnimator.transform.localScale = _targetScale;
        }
        
        xDiff = Mathf.Abs(xDiff);
        yDiff = Mathf.Abs(yDiff);

        // Movement below 0.001 on both axes counts as standing still; otherwise the larger axis of
        // movement sets its parameter to 1, and a tie goes to MoveY.
        if (xDiff < 0.001f && yDiff < 0.001f)
        {
            _selfAnimator.SetInteger(_xSpeedStr, 0);
            _selfAnimator.SetInteger(_ySpeedStr, 0);
        }
        else if (xDiff > yDiff)
        {
            _selfAnimator.SetInteger(_xSpeedStr, 1);
            _selfAnimator.SetInteger(_ySpeedStr, 0);
        }
        else
        {
            _selfAnimator.SetInteger(_xSpeedStr, 0);
            _selfAnimator.SetInteger(_ySpeedStr, 1);
        }
    }
    
    private void OnCollisionStay2D(Collision2D other)
    {
        if (other.collider.CompareTag(playerTagStr))
        {
            GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezePosition; 
        }
        Debug.Log("locked");
    }

    protected void ChasePlayer(float speedMultiplier=1f)
    {
        // Moves in world space along the direction to the player at CommonEnemyMoveSpeed ×
        // speedMultiplier units per second.
        transform.position += (_playerCharacterBehaviourReference.transform.position - transform.position).normalized *
                              (_commonEnemyConfigReference.CommonEnemyMoveSpeed * speedMultiplier * Time.deltaTime);
    }

    private void OnDisable()
    {
        if (_attackID1 != -1)
        {
            GameManager.TimedTaskManagerInstance.RemoveSecondBasedTimeTask(_attackID1);
        }

        if (_attackID2 != -1)
        {
            GameManager.TimedTaskManagerInstance.RemoveSecondBasedTimeTask(_attackID2);
        }
    }

    protected void AttackPlayer()
    {
        // The hitbox is active from 0.25 s to 0.45 s after the attack starts, a 0.2 s window,
        // while the Attack trigger plays the animation.
        _attackID1 = GameManager.TimedTaskManagerInstance.AddTimeTask((level) =>
        {
            _attackID1 = -1;
            _attackHomingTriggerReference.gameObject.SetActive(true);
        }, 0.25f);
        _attackID2 = GameManager.TimedTaskManagerInstance.AddTimeTask((level) =>
        {
            _attackID2 = -1;
            _attackHomingTriggerReference.gameObject.SetActive(false);
        }, 0.45f);

        _selfAnimator.SetTrigger(_attackStr);
        AudioManager.CommonEnemyAttackAudio();
    }

    private void RestoreFromStiffMode()
    {
        IsInStiffMode = false;
        _stiffModeCounting = false;
    }

    private void OnDrawGizmos()
    {
        if (_commonEnemyConfigReference != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, _commonEnemyConfigReference.CommonEnemyChaseStartRange);
        }
    }

    private void EnemyWander()
    {
        if (isMoveToRight)
        {
            direction = (_rightPosition - transform.position).normalized;
            // Snaps to the endpoint when it is within one frame's step, e.g. 0.02 units at speed 1
            // and 0.02 s per frame, so the enemy never overshoots.
            if (Vector2.Distance(transform.position, _rightPosition) <= speed * Time.deltaTime)
            {
                transform.position = _rightPosition;
                direction = new Vector3(0, 0, 0);
                // While resting, the enemy is snapped back to the endpoint every frame; after 1 s
                // the task flips the direction and allows the next rest.
                if (isToRest)
                {
                    isToRest = false;
                    GameManager.TimedTaskManagerInstance.AddTimeTask(
                    (level) =>
                    {
                        isToRest = true;
                        isMoveToRight = !isMoveToRight;
                    }
                    ,1f);
                }
            }
            else
            {
                transform.position += direction * speed * Time.deltaTime;
            }
        }
        else if (!isMoveToRight)
        {
            // Mirrors the rightward leg, heading back to the spawn point.
            direction = (_leftPosition - transform.position).normalized;
            if (Vector2.Distance(transform.position, _leftPosition) <= speed * Time.deltaTime)
            {
                transform.position = _leftPosition;
                direction = new Vector3(0, 0, 0);
                if (isToRest)
                {
                    isToRest = false;
                    GameManager.TimedTaskManagerInstance.AddTimeTask((level) =>
                    {
                        isToRest = true;
                        isMoveToRight = !isMoveToRight;
                    }, 1f);
                }
                
            }
            else
            {
                transform.position += direction * speed * Time.deltaTime;
            }
        }
    }
}
