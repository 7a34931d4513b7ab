/*
 * Exercises the speech recognizers of the level, main menu and ending scenes, the volume tiering
 * of collected spells, and the spell queue, through the scene commands of the Play base class.
 * Each recognition test maps event names to that scene's UnityEvents. It then uses Fired to learn
 * which of those events a given result array triggers, so each expected outcome reads as
 * comma-joined names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The rules the jobs rest on: what each recognizer makes of a result, and the spell queue.
/// </summary>
public class RuleTests : Play
{
    private static readonly PlayerSpellType Small = PlayerSpellType.SmallTrueShoot, Normal = PlayerSpellType.NormalTrueShoot,
        Strong = PlayerSpellType.StrongTrueShoot, Heal = PlayerSpellType.RangeHeal;

    /// <summary>The names of the events that the result fires.</summary>
    private static string Fired(Action<string[]> recognize, Dictionary<string, UnityEvent> events, params string[] result)
    {
        // Returns the keys of the events that fired, joined by commas in firing order, or an empty
        // string when none fired, which the ending test relies on before its round opens.
        var fired = new List<string>();
        // ToList builds each listener delegate once and keeps it, so the RemoveListener calls
        // below get the same instances that were added; enumerating the Select again would create
        // new delegates that match nothing.
        var listeners = events.Select(each => (each.Value, (UnityAction)(() => fired.Add(each.Key)))).ToList();
        foreach (var (unityEvent, listener) in listeners) unityEvent.AddListener(listener);
        recognize(result);
        // Removing the listeners keeps the event instances, which later calls reuse, from piling
        // up subscribers from earlier calls.
        foreach (var (unityEvent, listener) in listeners) unityEvent.RemoveListener(listener);
        return string.Join(",", fired);
    }

    [Fact]
    public void LevelRecognitionKeywordGroupsPriorityLengthAndFailures()
    {
        Run("load Level01_Time");
        var game = GameManager.Instance;
        var events = new Dictionary<string, UnityEvent>
        {
            ["haliluya"] = game.RecInput_haliluya_EventInstance, ["haliya"] = game.RecInput_haliya_EventInstance,
            ["halo"] = game.RecInput_halo_EventInstance, ["haya"] = game.RecInput_haya_EventInstance, ["failed"] = game.RecInput_Failed_EventInstance
        };
        var recognition = game.AudioRecognitionReference;
        // Each call hands the result array straight to the recognizer's completion handler, as if
        // speech recognition had just finished.
        string Recognize(params string[] result) => Fired(recognition.Action_OnAudioRecognitionComplete, events, result);

        Assert.Equal("haliluya", Recognize("哈雷路亚"));
        Assert.Equal("haliya", Recognize("海里呀"));
        Assert.Equal("halo", Recognize("Hello"));
        Assert.Equal("haya", Recognize("哈压"));
        // A result holding text from two keyword groups still fires exactly one event.
        Assert.Equal("haliya", Recognize("嘿喽哈利亚"));
        // With two alternatives, the expected event comes from the second one.
        Assert.Equal("haliluya", Recognize("哈呀", "哈利路亚"));
        Assert.Equal("failed", Recognize("我说哈呀"));
        Assert.Equal("failed", Recognize("你好"));
        // Passing null to a params parameter passes a null array, which must fire only the failed
        // event.
        Assert.Equal("failed", Recognize(null));
    }

    [Fact]
    public void MenuRecognitionKeywordGroupsPriorityLengthAndFailures()
    {
        var menu = MainMenuManager.Instance;
        var events = new Dictionary<string, UnityEvent>
        {
            ["哈利路亚"] = menu.RecInput_哈利路亚_EventInstance, ["嘿喽"] = menu.RecInput_嘿喽_EventInstance,
            ["哈"] = menu.RecInput_哈_EventInstance, ["failed"] = menu.RecInput_Failed_EventInstance
        };
        // Same pattern as the level test, against the menu's own three keyword events and its
        // failure event.
        string Recognize(params string[] result) => Fired(menu.AudioRecReference.Action_OnAudioRecognitionComplete, events, result);

        Assert.Equal("哈利路亚", Recognize("啊利路亚"));
        Assert.Equal("嘿喽", Recognize("好嘞"));
        Assert.Equal("哈", Recognize("嗨呀"));
        Assert.Equal("哈利路亚", Recognize("嘿喽哈利路亚"));
        // As in the level test, the second alternative supplies the match.
        Assert.Equal("嘿喽", Recognize("哈呀", "黑龙"));
        Assert.Equal("failed", Recognize("哈呀哈呀"));
        Assert.Equal("failed", Recognize("你好"));
        Assert.Equal("failed", Recognize(null));
    }

    [Fact]
    public void EndingRecognitionIgnoresResultsWhileNoRoundIsOpen()
    {
        Run("load EndScene");
        var ending = EndGameManager.Instance;
        var events = new Dictionary<string, UnityEvent>
        {
            ["哈利路亚"] = ending.RecInput_哈利路亚_EventInstance, ["failed"] = ending.RecInput_Failed_EventInstance
        };
        string Recognize(params string[] result) => Fired(ending.EndGameRecReference.Action_OnAudioRecognitionComplete, events, result);

        // Before Animation_OnPartIFinished opens a round, a matching result fires nothing, not
        // even the failed event.
        Assert.Equal("", Recognize("哈利路亚"));
        Run("send EndGameManager Animation_OnPartIFinished");
        Assert.Equal("哈利路亚", Recognize("阿里路亚"));
        Assert.Equal("failed", Recognize("嘿喽"));
        Assert.Equal("failed", Recognize(null));
    }

    [Fact]
    public void VolumeTiersAgainstTheCalibratedThresholds()
    {
        Run("load Level01_Time");
        var thresholds = Model.PlayerAverageVolumeReference;
        thresholds.SmallAttack = 10;
        thresholds.StrongAttack = 20;
        // Boundaries: 9.9 is below SmallAttack and gives Small, 10 and 20 both count as Normal,
        // and only 20.1, above StrongAttack, gives Strong; each judgement appends one spell in
        // order.
        foreach (float volume in new[] { 9.9f, 10, 20, 20.1f })
        {
            Player.PlayerLastInputVolume = volume;
            Model.VolumeJudge();
        }

        Assert.Equal(new[] { Small, Normal, Normal, Strong }, Model.PlayerCollectedSpellList);
    }

    [Fact]
    public void TheQueueHoldsItsLimitReleasesInOrderAndRotates()
    {
        Run("load Level01_Time");
        // On an empty queue both rotating and releasing return Null.
        Assert.Equal(PlayerSpellType.Null, Model.SkillChange());
        Assert.Equal(PlayerSpellType.Null, Model.TryReleaseFirstSpell());
        var spells = new[] { Small, Normal, Strong, Heal, PlayerSpellType.AoeAttack };
        foreach (var spell in spells)
        {
            Assert.True(Model.IfCanGetNewSpell());
            Model.TryGetSpell(spell);
        }

        // Five spells fill the queue, so a sixth is refused.
        Assert.False(Model.IfCanGetNewSpell());
        // SkillChange returns the front spell and moves it to the back, as the next assertion
        // checks.
        Assert.Equal(Small, Model.SkillChange());
        Assert.Equal(spells.Skip(1).Append(Small), Model.PlayerCollectedSpellList);
        // Releases take from the front, Normal then Strong, leaving three spells.
        Assert.Equal(Normal, Model.TryReleaseFirstSpell());
        Assert.Equal(Strong, Model.TryReleaseFirstSpell());
        Assert.Equal(3, Model.PlayerCollectedSpellList.Count);
    }

    [Fact]
    public void AFullQueueRefusesToChant()
    {
        Run("load Level01_Time", "down LeftBracket");
        // With LeftBracket held, five Alpha8 presses fill the queue to its limit of five.
        for (int i = 0; i < 5; i++) Run("press Alpha8");
        Run("press Space");
        // Space starts no chant while the queue is full: the chant flag, the run state and the
        // queue size all stay unchanged.
        Assert.False(Player.PlayerInChantMode);
        Assert.Equal(GameRunState.NormalRunning, GameManager.Instance.GameRunStateEnum);
        Assert.Equal(5, Model.PlayerCollectedSpellList.Count);
    }

    [Fact]
    public void KeysStandInForTheVoice()
    {
        // Holding LeftControl with Y, T and U drives the menu as a voice command would, ending on
        // the dialogue line checked below.
        Run("down LeftControl", "press Y", "press T", "press U", "up LeftControl");
        Assert.Equal("请多加小心。", Text("DialogueText"));
        // Four number keys yield only two spells, Normal and then Heal.
        Run("load Level01_Time", "down LeftBracket", "press Alpha9", "press Alpha8", "press Alpha7", "press Alpha6");
        Assert.Equal(new[] { Normal, Heal }, Model.PlayerCollectedSpellList);
    }
}
