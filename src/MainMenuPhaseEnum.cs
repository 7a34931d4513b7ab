public enum MainMenuPhaseEnum
{
    Phase1_BeforeTutorial,
    Phase2_AfterTutorial
}
