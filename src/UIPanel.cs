/*
 * A base class for overlay panels, plus two empty marker components used to find parts of a panel.
 * Awake finds the child named Root and the UIController, then indexes each UISubManager by its
 * type and each UIWidget by its GameObject name, so subclasses can look up widgets by name in
 * Start. Show activates Root and calls the controller's Show, while Hide only calls the
 * controller's Hide and leaves Root active.
 */
using DefaultNamespace;
using System.Collections.Generic;
using UnityEngine;

/* 对于整个UI，必须承认，比起需求、功能设计来说，它现在的算法不令人满意
    因为Widget和UISubManager的继承可能会让使用它的同学不知所云，
    但是这种做法起始也是一种变相的单例，目的只是为了控制使用不同的组件
*/

// Panel层级类，这里规定一个ShowCurrentPanel只能为一个panel，
// 其他界面叠加在其上的都只能是Widget

//一个组然相同的Widget的管理类
public class UISubManager : MonoBehaviour
{
    //简单地用来做类型区分
}

//一个简单的Widget，其实不用MonoBehaviour也没有关系，但是Unity暂时只能这么处理
public class UIWidget : MonoBehaviour
{
    //简单地用来做类型区分
}

//游戏可能用到的所有的UIPanel
public class UIPanel : MonoBehaviour
{
    [SerializeField] public OverlayUIPanelEnum SelfUIPanelEnum;
    public bool IsPanelActive;
    protected GameObject RootGameObject;
    protected UIController SelfUIController;

    //UISubManager的字典
    protected Dictionary<System.Type, UISubManager> SubManagerReferenceDictionary = new Dictionary<System.Type, UISubManager>();

    //Widget的字典
    protected Dictionary<string, GameObject> WidgetsReferenceDictionary = new Dictionary<string, GameObject>();

    // 逐个拿到该Panel下子管理组、子组件脚本的引用
    protected virtual void Awake()
    {
        // Transform.Find with a plain name searches direct children only, so Root must sit
        // directly under the panel.
        RootGameObject = this.transform.Find("Root").gameObject;
        SelfUIController = GetComponentInChildren<UIController>(true);
        IsPanelActive = RootGameObject.activeInHierarchy;

        RefreshReferenceDictionary();
    }

    private void RefreshReferenceDictionary()
    {
        SubManagerReferenceDictionary.Clear();

        UISubManager[] graphicGroupArray = GetComponentsInChildren<UISubManager>(true);

        for (int i = 0; i < graphicGroupArray.Length; i++)
        {
            // Each concrete type can have one sub-manager; a second of the same type makes Add
            // throw.
            SubManagerReferenceDictionary.Add(graphicGroupArray[i].GetType(), graphicGroupArray[i]);
        }

        UIWidget[] widgetArray = GetComponentsInChildren<UIWidget>(true);

        for (int i = 0; i < widgetArray.Length; i++)
        {
            WidgetsReferenceDictionary.Add(widgetArray[i].name, widgetArray[i].gameObject);
            // Only the marker component is destroyed; its GameObject stays in the dictionary.
            // Widget names must be unique within a panel, or Add throws.
            Destroy(widgetArray[i]);
        }
    }

    //以下提供了一些给子类复写的方法或者进行一些拓展
    //比如，将一些在编辑器中很难拿到引用的组件脚本，通过代码拿到组件脚本的引用
    //此外，可以在继承了该PanelBase类后，直播复写表示面板的Show，Hide，Update方法，来实现该Panel的功能管理。
    protected static PlayerBehaviourModel _PlayerBehaviourModel;
    public static void InitialByUIManager(PlayerBehaviourModel playerBehaviourModel)
    {
        // This field is static, so one player model is shared by every panel; it is set from
        // GameManager.Start through OverlayUIManager.
        _PlayerBehaviourModel = playerBehaviourModel;
    }


    public virtual void ShowThisPanel()
    {
        RootGameObject.SetActive(true);
        SelfUIController.Show();
        IsPanelActive = true;
    }

    public virtual void HideThisPanel()
    {
        IsPanelActive = false;
        SelfUIController.Hide();
    }

    public virtual void UpdateTick(float currentTime)
    {

    }

}
