/*
 * At scene start, queues two lines of dialogue from the same speaker on the overlay in-game
 * dialogue panel. Once that dialogue completes, it switches the game manager's run state to
 * NormalRunning.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level2Helper : MonoBehaviour
{
    private InGameDialoguePanelCtrl _inGameDialoguePanelCtrlReference;

    private void Start()
    {
        if (_inGameDialoguePanelCtrlReference == null)
        {
            _inGameDialoguePanelCtrlReference =
                OverlayUIManager.OverlayUIManagerInstance.AllUIPanelReferenceDictionary[
                    OverlayUIPanelEnum.InGameDialoguePanel].GetComponent<InGameDialoguePanelCtrl>();
        }

        List<DialogueInfoInGame> dialogueInfoInGames = new();
        dialogueInfoInGames.Add(new DialogueInfoInGame
        {
            Name = "修女", Content = "孩子，这片地区已经被邪恶浸染。当你恐惧时，请大声喊出咒语，主会增强你的力量。"
        });
        dialogueInfoInGames.Add(new DialogueInfoInGame { Name = "修女", Content = "务必多加小心。" });
        // The run state changes only inside the completion callback, so normal running resumes
        // when ShowDialogue invokes it, not when Start returns.
        _inGameDialoguePanelCtrlReference.ShowDialogue(dialogueInfoInGames, delegate
        {
            GameManager.Instance.GameRunStateEnum = GameRunState.NormalRunning;
        });
    }
}
