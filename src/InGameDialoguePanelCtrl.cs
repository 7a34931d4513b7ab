/*
 * Shows a list of dialogue lines one at a time and moves to the next line on each click of a
 * full-screen button. ShowDialogue saves the current run state, switches to Pause and shows the
 * first line. A click on the last line runs the optional callback and hides the panel, and hiding
 * restores the saved state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


//==================对话的UI，此UI表现效果为需要点击屏幕任一位置（目前实现为点击一个全屏大的按钮）来显示下一句话===============
//==================可以绑定回调事件，之后该事件的回调方将会执行
public class InGameDialoguePanelCtrl : UIPanel
{
    private Image _W_DialogueBackgroundImage;
    private Text _W_DialogueText;
    private Text _W_DialogueNameText;
    private UnityAction _selfUnityAction;
    private List<DialogueInfoInGame> _selfDialogueList;
    private int _currentDialogueIndex;


    private GameRunState _previousGameRunState;     //在顶上 显式 地实例化，目的就是在退出他的现实面板后返回正确的状态

    protected override void Awake()
    {
        base.Awake();
        SelfUIPanelEnum = OverlayUIPanelEnum.InGameDialoguePanel;
    }

    private void Start()
    {
        _W_DialogueBackgroundImage = WidgetsReferenceDictionary["_W_DialogueBackgroundImage"].GetComponent<Image>();
        _W_DialogueText = WidgetsReferenceDictionary["_W_DialogueText"].GetComponent<Text>();
        _W_DialogueNameText = WidgetsReferenceDictionary["_W_DialogueNameText"].GetComponent<Text>();
        
        RootGameObject.SetActive(false);
        IsPanelActive = false;
    }

    public void ShowDialogue(List<DialogueInfoInGame> targetDialogueList, UnityAction callback = null)
    {
        //由于PlayerHPPanel将会持续显式 所以 不能关闭根标签
        RootGameObject.SetActive(true);

        // The state is saved on every call, so calling ShowDialogue again while a dialogue is open
        // saves Pause as the state to return to.
        _previousGameRunState = GameManager.Instance.GameRunStateEnum;
        GameManager.Instance.GameRunStateEnum = GameRunState.Pause;

        // The base Show is called directly because this class overrides ShowThisPanel to do
        // nothing, so a plain ShowThisPanel call cannot open the panel without a list.
        base.ShowThisPanel();

        _W_DialogueBackgroundImage.transform.gameObject.SetActive(false);
        _currentDialogueIndex = 0;
        _selfUnityAction = callback;
        _selfDialogueList = targetDialogueList;
        UpdateDialogueInfo();
    }

    public override void HideThisPanel()
    {
        base.HideThisPanel();
        GameManager.Instance.GameRunStateEnum = _previousGameRunState;
    }

    //不能传入回调事件吗，因为传入事件之后将会立即显示一句话
    public override void ShowThisPanel()
    {
    }

    private void UpdateDialogueInfo()
    {
        _W_DialogueText.text = _selfDialogueList[_currentDialogueIndex].Content;
        _W_DialogueNameText.text = _selfDialogueList[_currentDialogueIndex].Name;
    }

    //按钮占灭了全屏，点击将会执行的方法
    public void _Button_ClickDialogueToNext()
    {
        // With three lines, the first two clicks move the index to 1 and then 2. The third click
        // sees 2 + 1 == 3, runs the callback while the game is still paused, then hides the panel.
        if (_currentDialogueIndex + 1 == _selfDialogueList.Count)
        {
            _selfUnityAction?.Invoke();
            this.HideThisPanel();
            return;
        }
        else
        {
            _currentDialogueIndex++;
            UpdateDialogueInfo();
        }
        
    }

}
