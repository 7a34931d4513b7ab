/*
 * Holds the player's runtime stats and spell queue; it is built once from a PlayerModelDataSetting
 * and shared by the character and both battle behaviours. Spells enter the queue through listeners
 * that PlayerGainSpellAbility registers on GameManager's recognition events. They leave in
 * first-in-first-out order through TryReleaseFirstSpell, and SkillChange rotates the queue. Every
 * change to the queue raises the owner's PlayerSpellListChangedEventInstance. The constructor does
 * not set PlayerAverageVolumeReference, so it must be assigned before a TrueShoot recognition
 * event reaches VolumeJudge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DefaultNamespace
{
    [Serializable]
    public class PlayerBehaviourModel
    {
        public PlayerCharacterBehaviour PlayerCharacterBehaviourReference;
        public PlayerAverageVolume PlayerAverageVolumeReference;
        public float PlayerHealthPowerLimit;
        
        public float PlayerCurrentHealthPower;

        public float PlayerMoveSpeed;
        public float PlayerNormalShootCD;
        
        public float Spell_PlayerUseSpellCD;
        public float PlayerChantCD;
        public float NormalAttackFlySpeed;
        public float Sepll_TrueAttackFlySpeed;
        public float PlayerTakeHealingSpeed;

        public float Spell_HealingDuration;

        public float Spell_AoeAttackDuration;
        
        
        public Vector2 PlayerAimPosition;
        
        
        /// <summary>
        /// The capacity that IfCanGetNewSpell compares against the queue count; it is set once from
        /// PlayerOriginalSpellCount.
        /// </summary>
        private int _currentPlayerSpellLimit;

        public List<PlayerSpellType> PlayerCollectedSpellList;
        public List<float> PlayerCollectedSpellVolumeList;

        public bool PlayerCanGet_TrueShootSpell = false;
        public bool PlayerCanGet_RangeHealSpell = false;
        public bool PlayerCanGet_HallelujahSpell = false;
        public bool PlayerCanGet_AoeAttackSpell = false;
        /// <summary>
        /// PlayerCharacterBehaviour clears this after a non-fatal hit and a timed task restores it;
        /// while it is false, hits are ignored.
        /// </summary>
        public bool PlayerCanBeDamage = true;
        
        
        public PlayerBehaviourModel(PlayerModelDataSetting originalSetting, PlayerCharacterBehaviour playerCharacterBehaviour)
        {
            PlayerHealthPowerLimit = originalSetting.PlayerHPLimit;
            PlayerCurrentHealthPower = PlayerHealthPowerLimit;

            PlayerMoveSpeed = originalSetting.PlayerOriginalMoveSpeed;
            PlayerNormalShootCD = originalSetting.PlayerNormalShootCD;
            PlayerChantCD = originalSetting.PlayerChantCD;
            NormalAttackFlySpeed = originalSetting.NormalAttackFlySpeed;
            PlayerCharacterBehaviourReference = playerCharacterBehaviour;
            _currentPlayerSpellLimit = originalSetting.PlayerOriginalSpellCount;

            Spell_PlayerUseSpellCD = originalSetting.PlayerUseSpellCD;
            Sepll_TrueAttackFlySpeed = originalSetting.TrueShootFlySpeed;
            
            PlayerCollectedSpellList = new List<PlayerSpellType>();

            PlayerTakeHealingSpeed = originalSetting.HealingRestoreSpeed;
            Spell_HealingDuration = originalSetting.HealingDuration;
            Spell_AoeAttackDuration = originalSetting.AoeAttackDuration;
        }

        /// <summary>
        /// Caps at 1 when health exceeds the limit but does not floor at 0, so negative health
        /// gives a negative ratio. Example: 3 of 5 gives 0.6.
        /// </summary>
        public float GetHPRatio()
        {
            if (PlayerCurrentHealthPower > PlayerHealthPowerLimit)
                return 1;
            return PlayerCurrentHealthPower / PlayerHealthPowerLimit;
        }
        
        /// <summary>
        /// Returns true when health falls to zero or below.
        /// </summary>
        public bool TakeDamage(float damage)
        {
            // Health is not clamped, so it can go below zero.
            PlayerCurrentHealthPower -= damage;
            if (PlayerCurrentHealthPower <= 0)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Each call adds another listener, so gaining the same ability twice makes one recognition
        /// event enqueue two spells. TrueShoot leaves the choice of strength to VolumeJudge,
        /// Hallelujah only sets its flag, and any value not listed, such as SmallTrueShoot, throws.
        /// </summary>
        public void PlayerGainSpellAbility(PlayerSpellType spellType)
        {
                switch (spellType)
                {
                    case PlayerSpellType.TrueShoot:
                        PlayerCanGet_TrueShootSpell = true;
                        GameManager.Instance.RecInput_haya_EventInstance.AddListener(()=>
                        {
                            VolumeJudge();
                        });
                        break;
                    case PlayerSpellType.AoeAttack:
                        PlayerCanGet_AoeAttackSpell = true;
                        GameManager.Instance.RecInput_haliya_EventInstance.AddListener(()=>
                        {
                            Debug.Log("Aoe!检测成功!");
                            TryGetSpell(PlayerSpellType.AoeAttack);
                        });
                        break;
                    case PlayerSpellType.RangeHeal:
                        PlayerCanGet_RangeHealSpell = true;
                        GameManager.Instance.RecInput_halo_EventInstance.AddListener(()=>
                        {
                            TryGetSpell(PlayerSpellType.RangeHeal);
                        });
                        break;
                    case PlayerSpellType.Hallelujah:
                        PlayerCanGet_HallelujahSpell = true;
                        break;
                    case PlayerSpellType.Null:
                        break;
                    
                    default:
                        throw new ArgumentOutOfRangeException(nameof(spellType), spellType, null);
                }
        }

        /// <summary>
        /// Chooses a strength from the last chant volume. Below SmallAttack gives small, above
        /// StrongAttack gives strong, and anything else, including a value equal to either
        /// threshold, gives normal. Example with thresholds 0.2 and 0.6: 0.1 is small, 0.6 is
        /// normal and 0.7 is strong.
        /// </summary>
        public void VolumeJudge()
        {
            Debug.Log("音量判断");
            if(PlayerCharacterBehaviourReference.PlayerLastInputVolume<PlayerAverageVolumeReference.SmallAttack)
                TryGetSpell(PlayerSpellType.SmallTrueShoot);
            else if(PlayerCharacterBehaviourReference.PlayerLastInputVolume>PlayerAverageVolumeReference.StrongAttack)
                TryGetSpell(PlayerSpellType.StrongTrueShoot);
            else
            {
                TryGetSpell(PlayerSpellType.NormalTrueShoot);
            }
        }

        /// <summary>
        /// Appends with no count check; the capacity limit applies only when a chant starts,
        /// through IfCanGetNewSpell.
        /// </summary>
        public void TryGetSpell(PlayerSpellType spellType)
        {
            Debug.Log("玩家获得了一个咒语，是"+spellType);
            AudioManager.GetSpellAudio();
            PlayerCollectedSpellList.Add(spellType);
            PlayerCharacterBehaviourReference.PlayerSpellListChangedEventInstance.Invoke();
        }
   

        /// <summary>
        /// Removes and returns the head; on an empty queue it returns Null and raises no change
        /// event.
        /// </summary>
        public PlayerSpellType TryReleaseFirstSpell()
        {
            if (PlayerCollectedSpellList.Count > 0)
            {
                var firstSpellType = PlayerCollectedSpellList[0];
                PlayerCollectedSpellList.RemoveAt(0);
                PlayerCharacterBehaviourReference.PlayerSpellListChangedEventInstance.Invoke();
                return firstSpellType;
            }

            return PlayerSpellType.Null;
        }

        /// <summary>
        /// A new chant can begin only while the list is below the limit, so it never holds more.
        /// </summary>
        public bool IfCanGetNewSpell()
        {
            Debug.Log(PlayerCollectedSpellList.Count < _currentPlayerSpellLimit);
            return PlayerCollectedSpellList.Count < _currentPlayerSpellLimit;
        }
        /// <summary>
        /// Moves the head to the tail and returns it. Example: [A, B, C] becomes [B, C, A] and
        /// returns A; with one spell the order is unchanged, but the event still fires.
        /// </summary>
        public PlayerSpellType SkillChange()
        {
            if (PlayerCollectedSpellList.Count > 0)
            {
                var firstSpellType = PlayerCollectedSpellList[0];
                PlayerCollectedSpellList.RemoveAt(0);
                PlayerCollectedSpellList.Add(firstSpellType);
                PlayerCharacterBehaviourReference.PlayerSpellListChangedEventInstance.Invoke();
                return firstSpellType;
            }
            Debug.Log("是空的");

            return PlayerSpellType.Null;
        }
    }
}
