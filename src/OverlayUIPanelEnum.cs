public enum OverlayUIPanelEnum
{
    PlayerHPPanel,
    PlayerSpellSlotsPanel,
    TipPanel,
    InGameDialoguePanel,
    DirectionPanel
}
