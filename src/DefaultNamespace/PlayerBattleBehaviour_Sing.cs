/*
 * Drives chanting as a two-state toggle on PlayerCharacterBehaviour.PlayerInChantMode: pressing
 * Space starts a voice-recognition session and releasing it ends the session. Entering needs free
 * room in the spell queue; it switches the game to Listening, starts voice input and adds a
 * waiting slot to the spell panel. Releasing stores the returned volume on the character, where
 * PlayerBehaviourModel.VolumeJudge reads it, and returns the game to NormalRunning.
 */
using UnityEngine;

namespace DefaultNamespace
{
    public class PlayerBattleBehaviour_Sing
    {
        private PlayerCharacterBehaviour _playerCharacterBehaviourReference;
        private PlayerBehaviourModel _playerBehaviourModelReference;
        private SpellPanelCtrl _spellPanelCtrlReference;
        
        public PlayerBattleBehaviour_Sing(PlayerCharacterBehaviour playerCharacterBehaviour,PlayerBehaviourModel playerBehaviourModel)
        {
            _playerCharacterBehaviourReference = playerCharacterBehaviour;
            _playerBehaviourModelReference = playerBehaviourModel;
            _spellPanelCtrlReference = OverlayUIManager.OverlayUIManagerInstance
                .AllUIPanelReferenceDictionary[OverlayUIPanelEnum.PlayerSpellSlotsPanel].GetComponent<SpellPanelCtrl>();
        }

        public void UpdateTick(float currentTime)
        {
            if (!_playerCharacterBehaviourReference.PlayerInChantMode)
            {
                if (Input.GetKeyDown(KeyCode.Space)&&
                    _playerBehaviourModelReference.IfCanGetNewSpell())
                {
                    _playerCharacterBehaviourReference.PlayerInChantMode = true;
                    _playerCharacterBehaviourReference.GetAnimator().SetBool("Sing", true);
                    OnPlayerEnterChantMode();
                    return;
                }
            }
            else
            {
                // Only a release while chanting ends the mode; this check can run because
                // PlayerCharacterBehaviour keeps ticking this class in the Listening state.
                if (Input.GetKeyUp(KeyCode.Space))
                {
                    _playerCharacterBehaviourReference.PlayerInChantMode = false;
                    _playerCharacterBehaviourReference.PlayerLastInputVolume = GameManager.Instance.AudioRecognitionReference.EndVoiceInput();
                    GameManager.Instance.GameRunStateEnum = GameRunState.NormalRunning;
                    _playerCharacterBehaviourReference.GetAnimator().SetBool("Sing", false);
                }
            }
        }
        
        private void OnPlayerEnterChantMode ()
        {
            GameManager.Instance.GameRunStateEnum = GameRunState.Listening;
            GameManager.Instance.AudioRecognitionReference.StartVoiceInput();
            _spellPanelCtrlReference.AddWaitingSpellUI();
        }
    }
}
