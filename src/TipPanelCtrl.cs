/*
 * Shows one tip at a time on the overlay tip panel and clears it after a delay through the game
 * manager's timed task manager. _clearTaskID holds the pending clear task, so a newer tip cancels
 * it and restarts the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipPanelCtrl : UIPanel
{
    private Text _TipTextReference;

    /// <summary>
    /// A value of -1 means no clear task is pending.
    /// </summary>
    private int _clearTaskID = -1;

    protected override void Awake()
    {
        base.Awake();
        SelfUIPanelEnum = OverlayUIPanelEnum.TipPanel;
    }

    private void Start()
    {
        _TipTextReference = WidgetsReferenceDictionary["_W_TipText"].GetComponent<Text>();
        _TipTextReference.text = string.Empty;
    }

    public void ShowText(string targetStr, float time = 3)
    {
        _TipTextReference.text = targetStr;
        // Removing the old task keeps an earlier tip's timer from blanking a newer tip early.
        if (_clearTaskID != -1)
        {
            GameManager.TimedTaskManagerInstance.RemoveSecondBasedTimeTask(_clearTaskID);
        }

        _clearTaskID = GameManager.TimedTaskManagerInstance.AddTimeTask(delegate { ClearText(); }, time,
            TaskExecutor.RunningType.OnceInSpecifiedTime);
    }

    private void ClearText()
    {
        _TipTextReference.text = string.Empty;
        // The ID is reset so the next ShowText does not try to remove a task that has already run.
        _clearTaskID = -1;
    }
}
