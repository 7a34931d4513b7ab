/*
 * Inspector-editable starting values for the player; PlayerBehaviourModel's constructor copies
 * them into its own fields when the character awakes.
 */
using System;

namespace DefaultNamespace
{
    [Serializable]
    public class PlayerModelDataSetting
    {
        public float PlayerOriginalMoveSpeed;
        public float PlayerHPLimit;
        public float PlayerNormalShootCD;
        public float PlayerUseSpellCD;
        public float PlayerChantCD;
        public float NormalAttackFlySpeed;
        public int PlayerOriginalSpellCount;
        public float TrueShootFlySpeed;
        public float HealingRestoreSpeed;
        public float HealingDuration;

        public float AoeAttackDuration;

        
    }
    
    
}
