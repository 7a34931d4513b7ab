/*
 * Runs the player character. It builds the shared PlayerBehaviourModel in Awake and the chant and
 * shoot/spell behaviours in Start. Each frame it updates the aim direction, advances its own clock
 * and ticks both behaviours while the game is NormalRunning or Listening. Physics movement happens
 * only in NormalRunning; every other state zeroes velocity. Enemy triggers deal damage through
 * Player_TakeDamage, which either grants a short invulnerability window or loads the lose scene.
 */
using System;
using DefaultNamespace;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

//Player 性能
public class PlayerCharacterBehaviour : MonoBehaviour
{
    [ShowInInspector] private PlayerBehaviourModel _playerBehaviourModelInstance;

    [SerializeField] private PlayerModelDataSetting _playerModelDataSetting;

    private PlayerBattleBehaviour_ShootAndSpell _playerBattleBehaviour_ShootAndSpellInstance;
    private PlayerBattleBehaviour_Sing _playerBattleBehaviour_SingInstance;


    public bool PlayerInChantMode = false;

    private PlayerRangeHealHelper _playerRangeHealHelperReference;

    private PlayerAOEAttackHelper _playerAoeAttackHelperReference;


    private Rigidbody2D _rigidBody2D;
    private Animator _animator;
    private Camera _cameraReference;
    public float PlayerLastInputVolume;

    public PlayerAverageVolume _playerAverageVolumeReference;

    public PlayerBehaviourModel _PlayerBehaviourModel;

    
    private float _currentTime;
    
    private GameObject _crucifixGOReference;
    
    [NonSerialized]
    public Vector2 PlayerAimDirection;
    
    private SpellPanelCtrl _spellPanelCtrlReference;

    private Vector3 _positionDiff;

    
    private static readonly string _frontStr = "Front";
    private static readonly string _backStr = "Back";
    private static readonly string _asideStr = "Aside";
    private static readonly string _standStr = "Stand";
    private static readonly string _singStr = "Sing";
    
    public PlayerSpellQueueChangedEvent PlayerSpellListChangedEventInstance = new PlayerSpellQueueChangedEvent();

    public Animator GetAnimator()
    {
        return _animator;
    }

    private void Awake()
    {
        _rigidBody2D = GetComponent<Rigidbody2D>();

        // Created in Awake so the model exists before Start code, here or elsewhere, calls
        // GetPlayerModel.
        _playerBehaviourModelInstance = new PlayerBehaviourModel(_playerModelDataSetting,this);
        
    }

    private void Start()
    {
        _playerBattleBehaviour_ShootAndSpellInstance = new PlayerBattleBehaviour_ShootAndSpell(this,_playerBehaviourModelInstance);
        _playerBattleBehaviour_SingInstance = new PlayerBattleBehaviour_Sing(this,_playerBehaviourModelInstance);


        _animator = GetComponentInChildren<Animator>();
        _cameraReference = Camera.main;
        _playerRangeHealHelperReference = GetComponentInChildren<PlayerRangeHealHelper>(true);

        _playerRangeHealHelperReference.Initial(this);

        _playerAoeAttackHelperReference = GetComponentInChildren<PlayerAOEAttackHelper>(true);


        // The player starts able to collect TrueShoot and RangeHeal spells; these calls register
        // their recognition listeners.
        _playerBehaviourModelInstance.PlayerGainSpellAbility(PlayerSpellType.TrueShoot);
        _playerBehaviourModelInstance.PlayerGainSpellAbility(PlayerSpellType.RangeHeal);

        _spellPanelCtrlReference = OverlayUIManager.OverlayUIManagerInstance
            .AllUIPanelReferenceDictionary[OverlayUIPanelEnum.PlayerSpellSlotsPanel].GetComponent<SpellPanelCtrl>();
        
        // Here the haliluya recognition only raises the queue-changed event; it adds no spell.
        GameManager.Instance.RecInput_haliluya_EventInstance.AddListener(() =>
        {
            PlayerSpellListChangedEventInstance.Invoke();
        });
        
        // Found by scene object name; it must be assigned before a TrueShoot recognition reaches
        // VolumeJudge.
        _playerBehaviourModelInstance.PlayerAverageVolumeReference =
            GameObject.Find("PlayerAverageVolume").GetComponent<PlayerAverageVolume>();
        

        _crucifixGOReference = transform.Find("Crucifix").gameObject;
        // Stays hidden until ShowCrucifix shows it during a cast.
        _crucifixGOReference.SetActive(false);
        
        _playerAoeAttackHelperReference.Initial(this,_crucifixGOReference.transform);


    }
    private void Update()
    {
        //更新 鼠标瞄准的位置 以及朝向
        var playerScreenPoint = _cameraReference.WorldToScreenPoint(transform.position);
        // Aim is computed in screen pixels as the mouse position minus the player's screen
        // position, normalized. Example: a player at (400, 300) and the mouse at (500, 300) give
        // (1, 0); a mouse exactly on the player gives a zero vector.
        _playerBehaviourModelInstance.PlayerAimPosition = Input.mousePosition;
        PlayerAimDirection = (_playerBehaviourModelInstance.PlayerAimPosition - (Vector2) playerScreenPoint).normalized;

        DebugInput();
        
        // A local clock built from scaled frame time and passed to both behaviours as their time
        // base for cooldowns and durations.
        _currentTime += Time.deltaTime;
        
        if (GameManager.Instance.GameRunStateEnum == GameRunState.NormalRunning||GameManager.Instance.GameRunStateEnum==GameRunState.Listening)
        {
            // Sing ticks first, so a Space press that enters chant mode this frame already blocks
            // the mouse checks in the shoot/spell tick.
            _playerBattleBehaviour_SingInstance.UpdateTick(_currentTime);
            _playerBattleBehaviour_ShootAndSpellInstance.UpdateTick(_currentTime);

            if (Input.GetKeyDown(KeyCode.E))
            {
                _playerBehaviourModelInstance.SkillChange();
            }
        }
        
        //不管在哪个状态下都要更新动画机
        UpdateAnimator(Input.GetAxisRaw("Horizontal"),Input.GetAxisRaw("Vertical"));
    }

    /// <summary>
    /// Holding Left Bracket and pressing 9, 8, 7 or 6 raises the matching recognition event by
    /// hand; the keys are checked in that order, and only one event fires per frame.
    /// </summary>
    private void DebugInput()
    {
        if (Input.GetKey(KeyCode.LeftBracket)&&Input.GetKeyDown(KeyCode.Alpha9))
        {
            Debug.Log("haya input invoke");
            GameManager.Instance.RecInput_haya_EventInstance.Invoke();
        }
        else if (Input.GetKey(KeyCode.LeftBracket)&&Input.GetKeyDown(KeyCode.Alpha8))
        {
            Debug.Log("lilu input invoke");
            GameManager.Instance.RecInput_halo_EventInstance.Invoke();
        }
        else if (Input.GetKey(KeyCode.LeftBracket)&&Input.GetKeyDown(KeyCode.Alpha7))
        {
            Debug.Log("haliya input invoke");
            GameManager.Instance.RecInput_haliya_EventInstance.Invoke();
        }

        else if (Input.GetKey(KeyCode.LeftBracket) && Input.GetKeyDown(KeyCode.Alpha6))
        {
            Debug.Log("haliluya input invoke");
            GameManager.Instance.RecInput_haliluya_EventInstance.Invoke();
        }

    }

    private void FixedUpdate()
    {
        Movement();
    }

    private void Movement()
    {
        // Velocity is zeroed on every physics step, so the player stops as soon as the state
        // leaves NormalRunning.
        _rigidBody2D.velocity = Vector2.zero;
        switch (GameManager.Instance.GameRunStateEnum)
        {
            case GameRunState.NormalRunning:

                var xInput = Input.GetAxisRaw("Horizontal");
                var yInput = Input.GetAxisRaw("Vertical");
                _rigidBody2D.velocity =
                    new Vector2(_playerBehaviourModelInstance.PlayerMoveSpeed * xInput,
                        _playerModelDataSetting.PlayerOriginalMoveSpeed * yInput);
                //朝左
                if (xInput > 0)
                {
                    // Facing follows the sign of the horizontal input; zero input keeps the last
                    // facing.
                    transform.localScale = new Vector3(-1, 1, 0);
                }
				
                //朝右
                else if (xInput < 0)
                {
                    transform.localScale = new Vector3(1, 1, 0);
                }

                break;
            case GameRunState.Null:
                break;
            case GameRunState.Pause:
                break;
            case GameRunState.Listening:
                break;
            default:
                // Any state not listed throws.
                throw new ArgumentOutOfRangeException();
        }


    }
    
    
    
    
    
    
   
   private void RestorePlayerCanBeDamage()
   {
       _playerBehaviourModelInstance.PlayerCanBeDamage = true;
   }
   
	/// <summary>
	/// Only a hit that leaves health above zero starts the 2.5 s invulnerability window. Example:
	/// health 3 hit by a projectile drops to 2.25, and further hits are ignored for 2.5 s; a hit
	/// that brings health to 0 loads LoseScene instead.
	/// </summary>
	public void Player_TakeDamage(float damageCount)
	{
	    if (_playerBehaviourModelInstance.PlayerCanBeDamage)
	    {
		    if (!_playerBehaviourModelInstance.TakeDamage(damageCount))
		    {
			    _playerBehaviourModelInstance.PlayerCanBeDamage = false;
			    GameManager.TimedTaskManagerInstance.AddTimeTask((level) =>
			    {
				    RestorePlayerCanBeDamage();
			    }, 2.5f, TaskExecutor.RunningType.OnceInSpecifiedTime);
		    }
		    else
		    {
			    SceneManager.LoadScene("LoseScene");
		    }

	    }
	}
	
	
	
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("EnemyAttack"))
        {
	        Debug.Log("玩家撞到了一个攻击，收到了伤害");
            Player_TakeDamage(1);
        }
        else if (other.CompareTag("EnemyAttackProjectile"))
        {
	        // The projectile is destroyed before damage is applied, so it is removed even while
	        // the player is invulnerable.
	        Destroy(other.gameObject);
	        Debug.Log("玩家撞到了一个投射物，受到了伤害");
            Player_TakeDamage(0.75f);
        }
    }

    public PlayerBehaviourModel GetPlayerModel()
    {
        return _playerBehaviourModelInstance;
    }

    /// <summary>
    /// Skipped while the Sing bool is set, so the direction parameters keep their last values.
    /// Otherwise, input under 0.001 on both axes means idle, a larger horizontal magnitude selects
    /// Aside, and the rest select Front for negative y or Back otherwise. Equal magnitudes fall to
    /// the vertical branch; for example, (1, 1) gives Back.
    /// </summary>
    private void UpdateAnimator(float xInput,float yInput)
    {
	    if (_animator.GetBool(_singStr))
	    {
		    return;
	    }
	    if (Mathf.Abs(xInput) < 0.001f && Mathf.Abs(yInput) < 0.001f)
	    {
		    _animator.SetInteger(_asideStr,0);
		    _animator.SetInteger(_backStr,0);
		    _animator.SetInteger(_frontStr,0);
	    }
	    else if (Mathf.Abs(xInput) > Mathf.Abs(yInput))
	    {
		    _animator.SetInteger(_backStr,0);
		    _animator.SetInteger(_asideStr,1);
		    _animator.SetInteger(_frontStr,0);
	    }
	    else
	    {
		    if (yInput < 0)
		    {
			    _animator.SetInteger(_frontStr,1);
			    _animator.SetInteger(_asideStr,0);
			    _animator.SetInteger(_backStr,0);
		    }
		    else
		    {
			    _animator.SetInteger(_frontStr,0);
			    _animator.SetInteger(_asideStr,0);
			    _animator.SetInteger(_backStr,1);
		    }
	    }


    }

    /// <summary>
    /// Each call schedules its own hide after 1.2 s, so a second call within that time does not
    /// extend the display; the earlier timer still hides the crucifix.
    /// </summary>
    public void ShowCrucifix()
    {
	    _crucifixGOReference.SetActive(true);
	    GameManager.TimedTaskManagerInstance.AddTimeTask((level)=>
	    {
		    _crucifixGOReference.SetActive(false);
	    }, 1.2f, TaskExecutor.RunningType.OnceInSpecifiedTime);
    }
}
