/*
 * Shows the player's collected spells as up to five slot images on the overlay spell panel. Start
 * caches the slot widgets by name and subscribes RefreshSpellUI to the player's spell-list change
 * event and to the game manager's failed-recognition event. AddWaitingSpellUI puts a placeholder
 * in the next free slot, and a refresh redraws every slot from the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpellPanelCtrl : UIPanel
{
    private Transform _spellSlots;

    [SerializeField] private Sprite _smallTrueShootSpellSprte,
        _normalTrueShootSpellSprte,
        _strongTrueShootSpellSprte,
        _aoeAttackSpellSprite,
        _healSpellSprite, _waitingResponseSprite;

    #region 对应图片的位置

    private Image _slot1Image, _slot2Image, _slot3Image, _slot4Image, _slot5Image;
    /// <summary>
    /// Holds the slots in display order, so index i shows the i-th entry of
    /// PlayerCollectedSpellList.
    /// </summary>
    private Image[] _slotImageArray = new Image[5];

    #endregion

    protected override void Awake()
    {
        base.Awake();
        SelfUIPanelEnum = OverlayUIPanelEnum.PlayerSpellSlotsPanel;
    }

    private void Start()
    {
        _spellSlots = WidgetsReferenceDictionary["_W_Slots"].transform;
        _slot1Image = WidgetsReferenceDictionary["_W_Spell1"].GetComponent<Image>();
        _slot2Image = WidgetsReferenceDictionary["_W_Spell2"].GetComponent<Image>();
        _slot3Image = WidgetsReferenceDictionary["_W_Spell3"].GetComponent<Image>();
        _slot4Image = WidgetsReferenceDictionary["_W_Spell4"].GetComponent<Image>();
        _slot5Image = WidgetsReferenceDictionary["_W_Spell5"].GetComponent<Image>();
        _slotImageArray[0] = _slot1Image;
        _slotImageArray[1] = _slot2Image;
        _slotImageArray[2] = _slot3Image;
        _slotImageArray[3] = _slot4Image;
        _slotImageArray[4] = _slot5Image;
        _PlayerBehaviourModel.PlayerCharacterBehaviourReference.PlayerSpellListChangedEventInstance
            .AddListener(RefreshSpellUI);
        // A failed recognition redraws the slots from the list, which replaces any waiting
        // placeholder set by AddWaitingSpellUI.
        GameManager.Instance.RecInput_Failed_EventInstance.AddListener(RefreshSpellUI);
    }

    public void AddWaitingSpellUI()
    {
        // The next free slot is the list count. For example, with two spells collected the
        // placeholder goes to index 2, the third image.
        int index = _PlayerBehaviourModel.PlayerCollectedSpellList.Count;
        _slotImageArray[index].gameObject.SetActive(true);
        _slotImageArray[index].sprite = _waitingResponseSprite;
    }


    private void RefreshSpellUI()
    {
        Debug.Log("刷新咒语UI");
        List<PlayerSpellType> targetSpellList = _PlayerBehaviourModel.PlayerCollectedSpellList;
        // All five slots are hidden first, so slots beyond the current count stay hidden after the
        // list shrinks.
        for (int i = 0; i < 5; i++)
        {
            _slotImageArray[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < targetSpellList.Count; i++)
        {
            _slotImageArray[i].gameObject.SetActive(true);
            switch (targetSpellList[i])
            {
                // A Null entry keeps the slot visible with whatever sprite it already had.
                case PlayerSpellType.Null:
                    break;
                case PlayerSpellType.SmallTrueShoot:
                    _slotImageArray[i].sprite = _smallTrueShootSpellSprte;
                    break;
                case PlayerSpellType.NormalTrueShoot:
                    _slotImageArray[i].sprite = _normalTrueShootSpellSprte;
                    break;
                case PlayerSpellType.StrongTrueShoot:
                    _slotImageArray[i].sprite = _strongTrueShootSpellSprte;
                    break;
                case PlayerSpellType.AoeAttack:
                    _slotImageArray[i].sprite = _aoeAttackSpellSprite;
                    break;
                case PlayerSpellType.RangeHeal:
                    _slotImageArray[i].sprite = _healSpellSprite;
                    break;
                // Any other enum value throws, which leaves the later slots hidden.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
