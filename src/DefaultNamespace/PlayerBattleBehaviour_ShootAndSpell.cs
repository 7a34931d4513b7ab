/*
 * Turns mouse input into the player's attacks and spell casts, and PlayerCharacterBehaviour ticks
 * it each frame with its running clock. Left click fires a normal projectile, gated by a
 * time-stamp cooldown that UpdateTick checks. Right click takes the oldest spell from
 * PlayerBehaviourModel's queue and sends it to a cast method. Each cast method shows the crucifix,
 * whose position is the spawn point for true-shot projectiles, and sets a shared spell cooldown
 * flag that a timed task clears after Spell_PlayerUseSpellCD seconds. Range heal keeps a flag on
 * for Spell_HealingDuration seconds, and each tick in that window adds health.
 */
using UnityEngine;

namespace DefaultNamespace
{
    public class PlayerBattleBehaviour_ShootAndSpell
    {


        /// <summary>
        /// Prefabs are loaded from Resources in the constructor, and each cast instantiates a fresh
        /// copy.
        /// </summary>
        private GameObject _playerNormalShootGameObjectPrefab;
        private GameObject _playerSmallTrueShootGameObjectPrefab;
        private GameObject _playerNormalTrueShootGameObjectPrefab;
        private GameObject _playerStrongTrueShootGameObjectPrefab;
        
        private GameObject _crucifixGOReference;
        
        private PlayerRangeHealHelper _healingPlayerRangeHelperReference;

        private PlayerAOEAttackHelper _playerAoeAttackHelperReference;
        
        private PlayerCharacterBehaviour _playerCharacterBehaviourReference;
        private PlayerBehaviourModel _playerBehaviourModelReference;
        /// <summary>
        /// Holds the latest clock value passed to UpdateTick; cast methods stamp it as the start
        /// time of cooldowns and durations.
        /// </summary>
        private float _currentTime;
        
        /// <summary>
        /// One flag is shared by every spell type: a cast sets it and only the timed task scheduled
        /// by that cast clears it, so a single cooldown covers all spells.
        /// </summary>
        private bool _playerUseSpellInCD;
        private bool _playerNormalShootInCD;

        private bool _playerTakingHealth;

        private float _playerLastUseHealingTime;
        
        private bool _playerAoeAttack;

        private float _playerLastAoeAttackTime;
        
        private float _playerLastNormalShootTime;

        public PlayerBattleBehaviour_ShootAndSpell(PlayerCharacterBehaviour playerCharacterBehaviour,PlayerBehaviourModel playerBehaviourModel)
        {
            _playerCharacterBehaviourReference = playerCharacterBehaviour;
            _playerBehaviourModelReference = playerBehaviourModel;
            _playerNormalShootGameObjectPrefab = Resources.Load<GameObject>("Prefabs/PlayerNormalShootProjectile");
            _playerSmallTrueShootGameObjectPrefab = Resources.Load<GameObject>("Prefabs/PlayerSmallTrueShootProjectile");
            _playerNormalTrueShootGameObjectPrefab = Resources.Load<GameObject>("Prefabs/PlayerTrueShootProjectile");
            _playerStrongTrueShootGameObjectPrefab = Resources.Load<GameObject>("Prefabs/PlayerStrongTrueShootProjectile");
            // transform.Find with a plain name searches direct children, so the Crucifix object
            // must sit directly under the player; in this class it is used only for its position.
            _crucifixGOReference = playerCharacterBehaviour.transform.Find("Crucifix").gameObject;
            // Passing true lets GetComponentInChildren find the helper even while it is inactive;
            // the helper is then hidden until a range heal activates it.
            _healingPlayerRangeHelperReference = playerCharacterBehaviour.GetComponentInChildren<PlayerRangeHealHelper>(true);

            _healingPlayerRangeHelperReference.gameObject.SetActive(false);

            _playerAoeAttackHelperReference = playerCharacterBehaviour.GetComponentInChildren<PlayerAOEAttackHelper>(true);
        }
        
        /// <summary>
        /// Expiry checks run before input is read, so the flags match the current time. Example:
        /// with PlayerNormalShootCD 0.5 and a shot at 3.0, a click at 3.4 is ignored, and the flag
        /// clears on the first tick after 3.5.
        /// </summary>
        public void UpdateTick(float currentTime)
        {
            _currentTime = currentTime;
            
            if (_currentTime - _playerLastNormalShootTime > _playerBehaviourModelReference.PlayerNormalShootCD)
            {
                _playerNormalShootInCD = false;
            } if (_currentTime - _playerLastUseHealingTime > _playerBehaviourModelReference.Spell_HealingDuration)
            {
                // Healing stops once Spell_HealingDuration seconds have passed since the cast;
                // this check runs before the heal step, so the frame on which the window expires
                // adds no health.
                _playerTakingHealth = false;
            }

            if (_playerTakingHealth)
            {
                Player_TakeHealing();
            }

            if (_currentTime - _playerLastAoeAttackTime > _playerBehaviourModelReference.Spell_AoeAttackDuration)
            {
                _playerAoeAttack = false;
            }
            
            // Left click wins if both buttons go down in the same frame; while chanting, neither
            // an attack nor a cast is possible.
            if (Input.GetMouseButtonDown(0)&&!_playerCharacterBehaviourReference.PlayerInChantMode)
            {
                PlayerNormalAttackShoot();
            } else if (Input.GetMouseButtonDown(1)&&!_playerCharacterBehaviourReference.PlayerInChantMode&&!_playerUseSpellInCD)
            {
                // TryReleaseFirstSpell removes the head of the queue before the switch runs; Null,
                // TrueShoot and Hallelujah take no action here, and Null is also what an empty
                // queue returns.
                switch (_playerBehaviourModelReference.TryReleaseFirstSpell())
                {
                    case PlayerSpellType.Null:
                        break;
                    case PlayerSpellType.TrueShoot:
                        break;
                    case PlayerSpellType.Hallelujah:
                        break;
                    case PlayerSpellType.SmallTrueShoot:
                        Spell_PlayerSmallTrueShoot();
                        break;
                    case PlayerSpellType.NormalTrueShoot:
                        Spell_PlayerNormalTrueShoot();
                        break;
                    case PlayerSpellType.StrongTrueShoot:
                        Spell_PlayerStrongTrueShoot();
                        break;
                    case PlayerSpellType.RangeHeal:
                        Spell_PlayerRangeHeal();
                        break;
                    case PlayerSpellType.AoeAttack:
                        Spell_PlayerAoeAttack();
                        break;
                }
            }
            
        }

        /// <summary>
        /// Spawns at the crucifix rather than at the player and flies along the current aim
        /// direction at Sepll_TrueAttackFlySpeed; the three true-shot methods differ only in which
        /// prefab they instantiate.
        /// </summary>
        private void Spell_PlayerSmallTrueShoot()
        {
	        _playerUseSpellInCD = true;
	        _playerCharacterBehaviourReference.ShowCrucifix();
            Object.Instantiate(_playerSmallTrueShootGameObjectPrefab,
                _crucifixGOReference.transform.position,
                Quaternion.identity).GetComponent<TrueShootProjectile>().SetByInstantiate(_playerBehaviourModelReference.Sepll_TrueAttackFlySpeed,_playerCharacterBehaviourReference.PlayerAimDirection);
            
            // Runs once, Spell_PlayerUseSpellCD seconds later, to clear the shared spell cooldown.
            GameManager.TimedTaskManagerInstance.AddTimeTask((i)=>
            {
	            RestorePlayerUseSpellCD();
            },_playerBehaviourModelReference.Spell_PlayerUseSpellCD,TaskExecutor.RunningType.OnceInSpecifiedTime);

            AudioManager.PlayerTrueShootAudio();
        }
        
                
        /// <summary>
        /// Follows the same sequence as Spell_PlayerSmallTrueShoot, but with the normal-strength
        /// prefab.
        /// </summary>
        private void Spell_PlayerNormalTrueShoot()
        {
	        _playerUseSpellInCD = true;
	        _playerCharacterBehaviourReference.ShowCrucifix();
	        Object.Instantiate(_playerNormalTrueShootGameObjectPrefab,
		        _crucifixGOReference.transform.position,
		        Quaternion.identity).GetComponent<TrueShootProjectile>().SetByInstantiate(_playerBehaviourModelReference.Sepll_TrueAttackFlySpeed,_playerCharacterBehaviourReference.PlayerAimDirection);

	        GameManager.TimedTaskManagerInstance.AddTimeTask((i)=>
	        {
		        RestorePlayerUseSpellCD();
	        },_playerBehaviourModelReference.Spell_PlayerUseSpellCD,TaskExecutor.RunningType.OnceInSpecifiedTime);
	        
	        
	        AudioManager.PlayerTrueShootAudio();
        }
        
        private void Spell_PlayerStrongTrueShoot()
        {
	        _playerUseSpellInCD = true;
	        _playerCharacterBehaviourReference.ShowCrucifix();
	        Object.Instantiate(_playerStrongTrueShootGameObjectPrefab,
		        _crucifixGOReference.transform.position,
		        Quaternion.identity).GetComponent<TrueShootProjectile>().SetByInstantiate(_playerBehaviourModelReference.Sepll_TrueAttackFlySpeed,_playerCharacterBehaviourReference.PlayerAimDirection);

	        GameManager.TimedTaskManagerInstance.AddTimeTask((i)=>
	        {
		        RestorePlayerUseSpellCD();
	        },_playerBehaviourModelReference.Spell_PlayerUseSpellCD,TaskExecutor.RunningType.OnceInSpecifiedTime);
	        AudioManager.PlayerTrueShootAudio();
        }

        /// <summary>
        /// Opens the healing window at the current clock time; UpdateTick then calls
        /// Player_TakeHealing on every tick until Spell_HealingDuration elapses, and the range-heal
        /// helper is activated as well.
        /// </summary>
        private void Spell_PlayerRangeHeal()
        {
	        
	        _playerUseSpellInCD = true;

	        _playerTakingHealth = true;
	        _playerLastUseHealingTime = _currentTime;
	        
	        _playerCharacterBehaviourReference.ShowCrucifix();
	        
	        GameManager.TimedTaskManagerInstance.AddTimeTask((i)=>
	        {
		        RestorePlayerUseSpellCD();
	        },_playerBehaviourModelReference.Spell_PlayerUseSpellCD,TaskExecutor.RunningType.OnceInSpecifiedTime);
	        _healingPlayerRangeHelperReference.ActiveThis();
	        
        }

        /// <summary>
        /// Stamps the start of the AOE window and activates the AOE helper; the spell cooldown is
        /// scheduled the same way as for the other casts.
        /// </summary>
        private void Spell_PlayerAoeAttack()
        {
	        _playerCharacterBehaviourReference.ShowCrucifix();
	        _playerUseSpellInCD = true;
	        _playerAoeAttack = true;
	        _playerLastAoeAttackTime = _currentTime;
	        GameManager.TimedTaskManagerInstance.AddTimeTask((i)=>
	        {
		        RestorePlayerUseSpellCD();
	        },
		        _playerBehaviourModelReference.Spell_PlayerUseSpellCD,TaskExecutor.RunningType.OnceInSpecifiedTime);
	        AudioManager.AOEAudio();
	        _playerAoeAttackHelperReference.ActiveThis();
        }

        /// <summary>
        /// Called on every left click, but fires only when the cooldown flag is clear; unlike the
        /// spells, it spawns at the player's position and uses NormalShootProjectile.
        /// </summary>
        private void PlayerNormalAttackShoot()
        {


            if (!_playerNormalShootInCD)
            {
                _playerLastNormalShootTime = _currentTime;
                _playerNormalShootInCD = true;
                Debug.Log("飞行方向是"+_playerCharacterBehaviourReference.PlayerAimDirection);
                Object.Instantiate(_playerNormalShootGameObjectPrefab,
                    _playerCharacterBehaviourReference.transform.position, Quaternion.identity).GetComponent<NormalShootProjectile>().SetByInstantiate(_playerBehaviourModelReference.NormalAttackFlySpeed, _playerCharacterBehaviourReference.PlayerAimDirection);
                
                AudioManager.PlayerNormalShootAudio();
            }
        }

        private void RestorePlayerUseSpellCD()
        {
            _playerUseSpellInCD = false;
        }
        /// <summary>
        /// Adds deltaTime × PlayerTakeHealingSpeed per call, then clamps to PlayerHealthPowerLimit.
        /// Example: speed 2 at 50 fps adds 0.04 per frame, about 2 per second, and 9.98 with a
        /// limit of 10 becomes 10 rather than 10.02.
        /// </summary>
        public void Player_TakeHealing()
        {
	        Debug.Log($"Taking Healing！！！+{_playerBehaviourModelReference.PlayerCurrentHealthPower}  →  {_playerBehaviourModelReference.PlayerCurrentHealthPower+Time.deltaTime * _playerBehaviourModelReference.PlayerTakeHealingSpeed}");
	        _playerBehaviourModelReference.PlayerCurrentHealthPower += Time.deltaTime * _playerBehaviourModelReference.PlayerTakeHealingSpeed;

	        if (_playerBehaviourModelReference.PlayerCurrentHealthPower > _playerBehaviourModelReference.PlayerHealthPowerLimit)
	        {
		        _playerBehaviourModelReference.PlayerCurrentHealthPower = _playerBehaviourModelReference.PlayerHealthPowerLimit;
	        }
        }
        
    }
}
