/*
 * A health bar panel that sets its slider from the shared player model on every UI tick.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHPPanelCtrl : UIPanel
{
    private Slider _W_PlayerHPSlider;
    private Image _playerAimPositionImage;


    protected override void Awake()
    {
        base.Awake();
        SelfUIPanelEnum = OverlayUIPanelEnum.PlayerHPPanel;
    }


    private void Start()
    {
        _W_PlayerHPSlider = WidgetsReferenceDictionary["_W_PlayerHPSlider"].GetComponent<Slider>();
    }

    public override void UpdateTick(float currentTime)
    {
        base.UpdateTick(currentTime);

        // The slider shows the HP ratio reversed: a ratio of 0.75 gives 0.25.
        _W_PlayerHPSlider.value = 1 - _PlayerBehaviourModel.GetHPRatio();
    }
}
