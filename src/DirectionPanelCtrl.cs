/*
 * An overlay panel that shows a direction sprite; SetImage changes the image widget that Start
 * looks up by name, so SetImage works only after Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
//==================================显示方向方向的
public class DirectionPanelCtrl : UIPanel
{
    private Image _W_DirectionImage;

    protected override void Awake()
    {
        base.Awake();
        SelfUIPanelEnum = OverlayUIPanelEnum.DirectionPanel;
    }

    private void Start()
    {
        _W_DirectionImage = WidgetsReferenceDictionary["_W_DirectionImage"].GetComponent<Image>();
    }

    public void SetImage(Sprite sprite)
    {
        _W_DirectionImage.sprite = sprite;
    }

}
