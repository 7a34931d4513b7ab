/*
 * A singleton that gathers every UIPanel under its GameObject into a dictionary keyed by the
 * panel's enum and ticks them all each frame with the accumulated time. It also registers each
 * panel's HideThisPanel on a hide-all event, and when GameManager calls InitialByGameManager it
 * passes the player model on to all panels.
 */
using DefaultNamespace;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

//可以叠加在游戏场景中实体之上的UI管理类
public class OverlayUIManager : MonoBehaviour
{
    public static OverlayUIManager OverlayUIManagerInstance;

    public Dictionary<OverlayUIPanelEnum, UIPanel> AllUIPanelReferenceDictionary =
        new Dictionary<OverlayUIPanelEnum, UIPanel>();

    private HideUIPanelEvent _hideAllUIPanelEvent;

    private PlayerBehaviourModel _playerBehaviourModelReference;

    private void Awake()
    {
        _hideAllUIPanelEvent = new HideUIPanelEvent();

        if (OverlayUIManagerInstance == null)
        {
            OverlayUIManagerInstance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        RefreshUIReferenceDictionary();
    }


    private void Start()
    {
    }

    public void InitialByGameManager(PlayerBehaviourModel playerBehaviourModel)
    {
        _playerBehaviourModelReference = playerBehaviourModel;
        UIPanel.InitialByUIManager(_playerBehaviourModelReference);
    }

    // 此方法设计复杂繁琐，目的只是为了表现出可拓展性，实际一个panel可能就够了
    //将各类Panel和对应的事件变量注册到字典
    public void RefreshUIReferenceDictionary()
    {
        AllUIPanelReferenceDictionary.Clear();
        UIPanel[] allUIPanelComponentArray = GetComponentsInChildren<UIPanel>();

        for (int i = 0; i < allUIPanelComponentArray.Length; i++)
        {
            // Dictionary.Add throws if two panels share the same SelfUIPanelEnum, so each panel
            // enum can appear only once under this object.
            AllUIPanelReferenceDictionary.Add
            (
                allUIPanelComponentArray[i].SelfUIPanelEnum,
                allUIPanelComponentArray[i]
            );

            _hideAllUIPanelEvent.AddListener(allUIPanelComponentArray[i].HideThisPanel);
        }
    }

    //该类的Update方法，将会把每个单独的Panel的Update组合起来
    private float _currentTime;
    public void Update()
    {
        // Scaled Time.deltaTime is used, so panel time slows down with the game's time scale.
        _currentTime += Time.deltaTime;

        foreach (var uiPanelPair in AllUIPanelReferenceDictionary)
        {
            uiPanelPair.Value.UpdateTick(_currentTime);
        }
    }
}
