using UnityEngine;
using UnityEngine.Events;

//隐藏全部UI面板的事件
public class HideUIPanelEvent : UnityEvent
{
    //这里只是为了让命名更好，明确是一个事件
}

//显示全部UI面板的事件
public class ShowUIPanelEvent : UnityEvent
{
    //这里只是为了让命名更好，明确是一个事件
}
