/*
 * Sets up the third level at start. It grants the player the AoeAttack spell, plays a three-line
 * dialogue on the overlay dialogue panel and puts the serialized direction sprite on the overlay
 * direction panel. The game manager returns to NormalRunning only from the dialogue's completion
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level3Helper : MonoBehaviour
{
    [SerializeField]
    private Sprite l3DirectionImage;
    private InGameDialoguePanelCtrl _inGameDialoguePanelCtrlReference;

    private void Start()
    {
        if (_inGameDialoguePanelCtrlReference == null)
        {
            _inGameDialoguePanelCtrlReference =
                OverlayUIManager.OverlayUIManagerInstance.AllUIPanelReferenceDictionary[
                    OverlayUIPanelEnum.InGameDialoguePanel].GetComponent<InGameDialoguePanelCtrl>();
        }

        // The spell is granted before the dialogue is queued, which requires GameManager to hold a
        // player reference by the time Start runs.
        GameManager.Instance.PlayerCharacterBehaviourReference.GetPlayerModel()
            .PlayerGainSpellAbility(PlayerSpellType.AoeAttack);
        List<DialogueInfoInGame> dialogueInfoInGames = new();
        dialogueInfoInGames.Add(new DialogueInfoInGame { Name = "修女", Content = "我十分担忧你的安危，孩子。" });
        dialogueInfoInGames.Add(new DialogueInfoInGame { Name = "修女", Content = "当你深陷困境时，试图喊出“halliya”吧。" });
        dialogueInfoInGames.Add(new DialogueInfoInGame { Name = "修女", Content = "它会为你带来帮助" });
        _inGameDialoguePanelCtrlReference.ShowDialogue(dialogueInfoInGames, delegate
        {
            GameManager.Instance.GameRunStateEnum = GameRunState.NormalRunning;
        });
        // The direction image is set right after ShowDialogue returns, not in its callback, so it
        // appears while the dialogue is still running.
        OverlayUIManager.OverlayUIManagerInstance.AllUIPanelReferenceDictionary[OverlayUIPanelEnum.DirectionPanel]
            .GetComponent<DirectionPanelCtrl>().SetImage(l3DirectionImage);
    }
}
