/*
 * Plays the game end to end, one feature per test, by feeding scripted input commands to Run and
 * Take and then reading scene objects, the shared Model, GameManager state and the counted sound
 * log. Each test starts from a freshly loaded scene or from the menu through Opening or Calibrate.
 * The only state meant to carry across scene loads is the calibrated volume object, which one test
 * checks directly. The "wait" timings are tuned to the game's speeds, cooldowns and animation
 * lengths, so changing any of those shifts which assertions hold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job, played from the start as a player gives it.
/// </summary>
public class JobTests : Play
{
    /// <summary>
    /// Short aliases so queue assertions read as tier names; arrays compared against the queue must
    /// match its order exactly.
    /// </summary>
    private static readonly PlayerSpellType Small = PlayerSpellType.SmallTrueShoot, Normal = PlayerSpellType.NormalTrueShoot,
        Strong = PlayerSpellType.StrongTrueShoot, Heal = PlayerSpellType.RangeHeal;

    [Fact]
    public void TitleAndOpeningDialogue()
    {
        // The title goes away only after both the start button and the end-of-clip animation event
        // have arrived.
        Run("send MainMenuUI Button_TitleStartGame", "send MainMenuUI AE_BeginAnimationClip1End");
        Assert.Null(Find("Title"));
        Assert.Equal("你来了，我最亲爱的孩子。", Text("DialogueText"));
        // Three clicks step through the opening lines; the fourth click, below, closes the
        // dialogue and opens the voice tutorial.
        Run("send MainMenuUI Button_ClickDialogue", "send MainMenuUI Button_ClickDialogue", "send MainMenuUI Button_ClickDialogue");
        Assert.StartsWith("孩子，这些咒语", Text("DialogueText"));
        Run("send MainMenuUI Button_ClickDialogue");
        Assert.Null(Find("Dialogue"));
        Assert.NotNull(Find("Tutorial"));
    }

    [Fact]
    public void VoiceTutorial()
    {
        Opening();
        Take(0.5f, "哈呀");
        Assert.NotNull(Find("HaResult"));
        // RecTime stays at 1 after a repeated first word and a wrong word, so neither of them
        // advanced the tutorial.
        Take(0.5f, "哈呀");
        Take(0.5f, "你好");
        Assert.Null(Find("HaloResult"));
        Assert.Equal(1, Get<MainMenuUI>("MainMenuUI").RecTime);
        Take(0.5f, "嘿喽");
        Assert.NotNull(Find("HaloResult"));
        Assert.NotNull(Find("HaliluyaGuide"));
        // The last word ends the tutorial and switches the opening animation to its second phase.
        Take(0.5f, "哈利路亚");
        Assert.Null(Find("Tutorial"));
        Assert.Equal("请多加小心。", Text("DialogueText"));
        Assert.Equal("Opening_Phase2", Get<Image>("AnimationHolder").sprite.name);
    }

    [Fact]
    public void CalibrationIsAveragedAndKeptIntoTheLevels()
    {
        Calibrate();
        Run("wait 0.1");
        var volume = Get<PlayerAverageVolume>("PlayerAverageVolume");
        float[] takes = volume._finalVolumeArray;
        // Calibrate records three takes of rising loudness; the average is their plain mean, e.g.
        // takes 0.2, 0.5 and 0.8 give 0.5.
        Assert.True(takes[0] > 0 && takes[0] < takes[1] && takes[1] < takes[2]);
        Assert.Equal((takes[0] + takes[1] + takes[2]) / 3, volume.FinalAverageVolume, 3);
        // Thresholds are derived from the average: with 0.5, SmallAttack is 0.35 and StrongAttack
        // is 0.6.
        Assert.Equal(volume.FinalAverageVolume * 0.7f, volume.SmallAttack, 3);
        Assert.Equal(volume.FinalAverageVolume * 1.2f, volume.StrongAttack, 3);
        float small = volume.SmallAttack, strong = volume.StrongAttack;
        Run("load Level01_Time");
        // The same volume object must survive the level load, be the one the Model references, and
        // keep its thresholds.
        Assert.Same(volume, Model.PlayerAverageVolumeReference);
        Assert.Equal((small, strong), (volume.SmallAttack, volume.StrongAttack));
        Run("load MainMenu", "wait 0.02");
        // Returning to the menu must not add a second PlayerAverageVolume root.
        Assert.Single(Engine.Roots, go => go.name == "PlayerAverageVolume");
    }

    [Fact]
    public void ClosingDialogueStartsTheFirstLevelAndQuitEnds()
    {
        Calibrate();
        Run("send MainMenuUI Button_ClickDialogue");
        // The final click only sets the Clip1Done trigger; the scene change waits for the second
        // clip's end event.
        Assert.Equal("trigger", Get<Animator>("MainMenuUI").Parameters["Clip1Done"]);
        Run("send MainMenuUI AE_BeginAnimationClip2End", "wait 2.1");
        // After that event the menu is still showing at 2.1 s and Level01_Time is loaded by 2.3 s.
        Assert.Equal("MainMenu", SceneName);
        Run("wait 0.2");
        Assert.Equal("Level01_Time", SceneName);
        Run("load MainMenu", "send MainMenuUI Button_QuitGame");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void MovingAndFacing()
    {
        Run("load Level01_Time", "axis Horizontal 1", "wait 1");
        // One second of full right input moves about 3 units, and facing right mirrors the sprite
        // with a localScale.x of -1.
        Assert.Equal(3f, Player.transform.position.x, 1);
        Assert.Equal(-1f, Player.transform.localScale.x);
        var animator = Player.GetComponentInChildren<Animator>();
        Assert.Equal(1, animator.Parameters["Aside"]);
        Run("axis Horizontal 0", "axis Vertical -1", "wait 0.5");
        // Half a second of down input gives -1.5, the same 3 units per second vertically.
        Assert.Equal(-1.5f, Player.transform.position.y, 1);
        Assert.Equal(1, animator.Parameters["Front"]);
        // Holding Space enters Listening, and the player stays put even though the Vertical axis
        // is still held.
        Run("down Space", "wait 0.1");
        float y = Player.transform.position.y;
        Run("wait 0.5");
        Assert.Equal(GameRunState.Listening, GameManager.Instance.GameRunStateEnum);
        Assert.Equal(y, Player.transform.position.y);
    }

    [Fact]
    public void NormalShotHitsAndStiffensTheEnemy()
    {
        Run("load Level01_Time", "mouse 1560 540", "press Mouse0", "press Mouse0", "wait 0.9");
        // Two clicks at the same point give only one NormalShoot sound.
        Assert.Equal(1, Count("[sound] NormalShoot"));
        var enemy = Get<NormalCommonEnemy>("MeleeEnemy");
        // A normal shot leaves the enemy at 0.9 health and stiff; it holds still for 0.3 s and has
        // recovered 1.3 s after the check.
        Assert.Equal(0.9f, enemy.SelfHealthPower, 3);
        Assert.True(enemy.IsInStiffMode);
        float x = enemy.transform.position.x;
        Run("wait 0.3");
        Assert.Equal(x, enemy.transform.position.x);
        Run("wait 1");
        Assert.False(enemy.IsInStiffMode);
    }

    [Fact]
    public void ChantEarnsTheSpellItsVolumeAndWordGive()
    {
        Calibrate();
        // A take of loudness 0.9 is queued with say; holding Space starts Listening, slows time to
        // 0.1 and shows the waiting icon in the first slot.
        Run("load Level01_Time", $"say {Wav(0.9f)} 哈呀", "down Space", "wait 0.1");
        Assert.Equal(GameRunState.Listening, GameManager.Instance.GameRunStateEnum);
        Assert.Equal(0.1f, Time.timeScale);
        Assert.Equal("Spell_Waiting", Get<Image>("_W_Spell1").sprite.name);
        Run("wait 0.9", "up Space", "wait 0.6");
        Assert.Equal(GameRunState.NormalRunning, GameManager.Instance.GameRunStateEnum);
        Take(0.5f, "嘿喽");
        Take(0.5f, "哈利亚");
        // The three chants yield two spells: the loud first word gives the Strong tier, and the
        // heal follows it in take order.
        Assert.Equal(new[] { Strong, Heal }, Model.PlayerCollectedSpellList);
    }

    [Fact]
    public void SpellQueueRotatesAndCastsTheThreeTrueShotTiers()
    {
        Calibrate();
        Run("load Level01_Time");
        // The three loudness levels produce one spell of each tier, queued in take order as Small,
        // Normal, Strong.
        Take(0.2f, "哈呀");
        Take(0.5f, "哈呀");
        Take(0.9f, "哈呀");
        // E rotates the queue left by one, so [Small, Normal, Strong] becomes [Normal, Strong,
        // Small]; two more presses bring Small back to the front.
        Run("press E");
        Assert.Equal(new[] { Normal, Strong, Small }, Model.PlayerCollectedSpellList);
        Run("press E", "press E", "mouse 1560 540", "press Mouse1", "press Mouse1");
        // Two right clicks produce a single cast, with its sound and a Crucifix object.
        Assert.Equal(1, Count("[sound] TrueShoot"));
        Assert.NotNull(Find("Crucifix"));
        Run("wait 1");
        // Health falls to 0.75 and then to 0.25, a second drop of 0.5; the third cast removes the
        // enemy and empties the queue.
        Assert.Equal(0.75f, EnemyHealth("MeleeEnemy"), 3);
        Run("press Mouse1", "wait 1");
        Assert.Equal(0.25f, EnemyHealth("MeleeEnemy"), 3);
        Run("press Mouse1", "wait 1");
        Assert.Null(Find("MeleeEnemy"));
        Assert.Empty(Model.PlayerCollectedSpellList);
    }

    [Fact]
    public void HudShowsHealthSpellsAndTipsThatClear()
    {
        Run("load Level01_Time");
        Player.Player_TakeDamage(1);
        // Holding LeftBracket and pressing Alpha8 queues one RangeHeal, so only the first spell
        // slot exists.
        Run("down LeftBracket", "press Alpha8", "wait 0.1");
        Assert.Equal(1 / 3f, Get<Slider>("_W_PlayerHPSlider").value, 3);
        Assert.Equal("Spell_RangeHeal", Get<Image>("_W_Spell1").sprite.name);
        Assert.Null(Find("_W_Spell2"));
        var tips = Get<TipPanelCtrl>("TipPanel");
        // The second tip replaces the first before its 1 s runs out; "second" still shows at 1.5 s
        // and is cleared by 3.1 s.
        tips.ShowText("first", 1);
        tips.ShowText("second");
        Run("wait 1.5");
        Assert.Equal("second", Text("_W_TipText"));
        Run("wait 1.6");
        Assert.Equal("", Text("_W_TipText"));
    }

    [Fact]
    public void InGameDialoguePausesAndStepsLineByLine()
    {
        // Level02 opens its dialogue at once and pauses the game, so held right input leaves the
        // player at x 0.
        Run("load Level02", "axis Horizontal 1", "wait 0.5");
        Assert.Equal(GameRunState.Pause, GameManager.Instance.GameRunStateEnum);
        Assert.Equal(0f, Player.transform.position.x);
        Assert.StartsWith("孩子，这片地区", Text("_W_DialogueText"));
        Run("send DialoguePanel _Button_ClickDialogueToNext");
        Assert.Equal("务必多加小心。", Text("_W_DialogueText"));
        // Clicking past the last line closes the panel and resumes normal running.
        Run("send DialoguePanel _Button_ClickDialogueToNext");
        Assert.Null(Find("_W_DialogueText"));
        Assert.Equal(GameRunState.NormalRunning, GameManager.Instance.GameRunStateEnum);
    }

    [Fact]
    public void TakingDamageInvulnerabilityAndLosing()
    {
        // Walking right into the melee enemy; its first hit takes health from 3 to 2.
        Run("load Level01_Time", "axis Horizontal 1", "wait 1.2", "axis Horizontal 0");
        WaitUntil(() => Model.PlayerCurrentHealthPower < 3, 5);
        Assert.Equal(2f, Model.PlayerCurrentHealthPower);
        // No further damage lands within 2.4 s, and by 2.5 s PlayerCanBeDamage is back on.
        Run("wait 2.4");
        Assert.Equal(2f, Model.PlayerCurrentHealthPower);
        Run("wait 0.1");
        Assert.True(Model.PlayerCanBeDamage);
        // A fireball spawned on the player is destroyed on contact and takes 0.75, leaving 1.25;
        // the test then waits up to 15 s for LoseScene.
        Object.Instantiate(Resources.Load<GameObject>("Prefabs/Fireball"), Player.transform.position, Quaternion.identity);
        Run("wait 0.02");
        Assert.Equal(1.25f, Model.PlayerCurrentHealthPower);
        Assert.Null(Find("Fireball(Clone)"));
        WaitUntil(() => SceneName == "LoseScene", 15);
        Run("send LoseUI Button_Back", "wait 0.02");
        Assert.Equal("MainMenu", SceneName);
    }

    [Fact]
    public void MeleeEnemyPatrolsChasesGivesUpAttacksAndDies()
    {
        Run("load Level01_Time");
        var enemy = Find("MeleeEnemy").transform;
        Run("wait 3.2");
        // The patrolling enemy stands at x 9 from 3.2 s to 3.8 s and has left that spot by 4.4 s.
        Assert.Equal(9f, enemy.position.x);
        Run("wait 0.6");
        Assert.Equal(9f, enemy.position.x);
        Run("wait 0.6");
        Assert.True(enemy.position.x < 9f);
        Run("axis Horizontal 1", "wait 1.5", "axis Horizontal 0");
        // Approaching the enemy draws one Attack with one sound; the homing trigger exists 0.3 s
        // later and is gone 0.2 s after that.
        WaitUntil(() => Parameter(enemy, "Attack") != null, 4);
        Assert.Equal(1, Count("[sound] enemyAttack"));
        Run("wait 0.3");
        Assert.NotNull(Find("AttackHomingTrigger"));
        Run("wait 0.2");
        Assert.Null(Find("AttackHomingTrigger"));
        // Once the player has run left for 4 s, the enemy's x no longer decreases, so it has
        // stopped following.
        Run("axis Horizontal -1", "wait 4", "axis Horizontal 0", "wait 0.5");
        float x = enemy.position.x;
        Run("wait 1");
        Assert.True(enemy.position.x >= x);
        enemy.GetComponent<EnemyBase>().TakeTrueDamage(1);
        Run("wait 0.02");
        Assert.Null(Find("MeleeEnemy"));
    }

    [Fact]
    public void RangedEnemyChasesFiresHangsUpStiffensAndDies()
    {
        // Moving up brings the ranged enemy walking down below y 9.
        Run("load Level01_Time", "axis Vertical 1", "wait 1.2", "axis Vertical 0");
        var enemy = Get<LongDistanceEnemy>("RangedEnemy");
        Run("wait 1");
        Assert.True(enemy.transform.position.y < 9f);
        Assert.Equal(true, Parameter(enemy, "Walking"));
        WaitUntil(() => Find("Fireball(Clone)") != null, 2);
        Assert.Equal(1, Count("[sound] 火球"));
        // After its first fireball it stops walking and holds position for 0.5 s, then resumes
        // moving down.
        Run("wait 0.5");
        float y = enemy.transform.position.y;
        Assert.Equal(false, Parameter(enemy, "Walking"));
        Run("wait 0.5");
        Assert.True(enemy.transform.position.y < y);
        WaitUntil(() => Count("[sound] 火球") == 2, 2);
        // A normal shot aimed at screen point 960,1040 stiffens it and leaves it at 0.9 health, as
        // with the melee enemy.
        Run("mouse 960 1040", "press Mouse0", "wait 0.5");
        Assert.True(enemy.IsInStiffMode);
        Assert.Equal(0.9f, enemy.SelfHealthPower, 3);
        enemy.TakeTrueDamage(1);
        Run("wait 0.02");
        Assert.Null(Find("RangedEnemy"));
    }

    [Fact]
    public void PatientsAreHealedOnce()
    {
        Run("load Level01_Time");
        Player.Player_TakeDamage(1);
        // Two RangeHeal spells are queued, the player walks left to the patients, and one right
        // click heals both.
        Run("down LeftBracket", "press Alpha8", "press Alpha8", "up LeftBracket", "axis Horizontal -1", "wait 1.3", "axis Horizontal 0", "press Mouse1", "wait 0.5");
        var patients = new[] { Get<PatientBehaviour>("Patient1"), Get<PatientBehaviour>("Patient2") };
        Assert.All(patients, patient => Assert.True(patient.Healed));
        Assert.All(patients, patient => Assert.Equal("trigger", Parameter(patient, "Heal")));
        Assert.True(patients[0].GetComponentInChildren<SpriteRenderer>().color.r > 0.5f);
        Assert.Contains(Text("_W_TipText"), new[] { "谢谢你，我亲爱的弥赛亚的使者，我将为你祈祷。", "弥赛亚终将来临，他将拯救世人的灵魂，感谢你，我亲爱的朋友。" });
        Assert.Equal(2, Count("[sound] Heal"));
        // The player's health rises from 2 to between 2.2 and 2.3.
        Assert.InRange(Model.PlayerCurrentHealthPower, 2.2f, 2.3f);
        // A second cast 2 s later plays no heal sound, so healed patients stay untouched, yet the
        // player still reaches the full 3.
        Run("wait 2", "press Mouse1", "wait 0.5");
        Assert.Equal(2, Count("[sound] Heal"));
        Assert.Equal(3f, Model.PlayerCurrentHealthPower);
    }

    [Fact]
    public void ChurchesOpenTheNextLevelOnlyWhenAllPatientsAreHealed()
    {
        // Entering the church before both patients are healed only shows a tip and keeps the
        // current level.
        Run("load Level01_Time", "axis Horizontal -1", "wait 3");
        Assert.Equal("你需要救治你所见的所有苦难者", Text("_W_TipText"));
        Assert.Equal("Level01_Time", SceneName);
        foreach (string level in new[] { "Level02", "Level03", "EndScene" })
        {
            // Each pass marks both patients healed, steps away from the church and back, and
            // expects Level02, Level03, then EndScene; each new level's dialogue is clicked away
            // first.
            Get<PatientBehaviour>("Patient1").Healed = Get<PatientBehaviour>("Patient2").Healed = true;
            Run("axis Horizontal 1", "wait 0.5", "axis Horizontal -1", "wait 0.6");
            Assert.Equal(level, SceneName);
            if (level == "EndScene") break;
            while (Find("_W_DialogueText") != null) Run("send DialoguePanel _Button_ClickDialogueToNext");
            Run("axis Horizontal -1", "wait 3");
        }
    }

    [Fact]
    public void Level03GrantsTheAreaAttackTeachesItAndSetsTheDirection()
    {
        Run("load Level03");
        // Loading Level03 alone grants the area attack and sets its direction image.
        Assert.True(Model.PlayerCanGet_AoeAttackSpell);
        Assert.Equal("Direction_Level03", Get<Image>("_W_DirectionImage").sprite.name);
        Run("send DialoguePanel _Button_ClickDialogueToNext");
        Assert.Contains("halliya", Text("_W_DialogueText"));
        Run("send DialoguePanel _Button_ClickDialogueToNext", "send DialoguePanel _Button_ClickDialogueToNext");
        Assert.Equal(GameRunState.NormalRunning, GameManager.Instance.GameRunStateEnum);
        // After the dialogue, the word that queued a heal in the chant test now queues AoeAttack.
        Take(0.5f, "哈利亚");
        Assert.Equal(new[] { PlayerSpellType.AoeAttack }, Model.PlayerCollectedSpellList);
        // The enemy is moved 2 units away so the area kills it on the next frame; the area itself
        // lasts under 0.6 s.
        Find("MeleeEnemy").transform.position = new Vector3(2, 0, 0);
        Run("press Mouse1");
        Assert.Equal(1, Count("[sound] 更有氛围的火球"));
        Assert.NotNull(Find("AttackArea"));
        Run("wait 0.02");
        Assert.Null(Find("MeleeEnemy"));
        Run("wait 0.6");
        Assert.Null(Find("AttackArea"));
    }

    [Fact]
    public void EndingTakesThreeEverLouderChantsThenReturnsToTheMenu()
    {
        Run("load EndScene", "send EndGameManager Animation_OnPartIFinished");
        Assert.NotNull(Find("ChantText"));
        Assert.Equal("Black", Get<Image>("Picture").sprite.name);
        // A take of 0.5 held for 1 s has not set Part2_1 0.3 s after release but has at 0.6 s, and
        // the BGM drops to 0.65.
        Run($"say {Wav(0.5f)} 哈利路亚", "down Space", "wait 1", "up Space", "wait 0.3");
        Assert.Null(Parameter(Find("EndGameManager"), "Part2_1"));
        Run("wait 0.3");
        var bgm = Get<AudioSource>("BGM");
        Assert.Equal("trigger", Parameter(Find("EndGameManager"), "Part2_1"));
        Assert.Equal(0.65f, bgm.volume);
        Run("send EndGameManager Animation_OnPart2_1Finished");
        Take(0.2f, "哈利路亚");
        // A take of 0.2 does not start Part2_2; the 0.9 take that follows lowers the BGM to 0.35.
        Assert.Null(Parameter(Find("EndGameManager"), "Part2_2"));
        Run("down Space", "wait 0.1");
        Microphone.End(null); // the clip has stopped before the key is released
        Run("up Space", "wait 0.6");
        Take(0.9f, "哈利路亚");
        Assert.Equal(0.35f, bgm.volume);
        Run("send EndGameManager Animation_OnPart2_2Finished");
        // A full-loudness take reaches Part3, switches the music clip, removes the chant text, and
        // by then the bell has rung three times.
        Take(1f, "哈利路亚");
        Assert.Equal("trigger", Parameter(Find("EndGameManager"), "Part3"));
        Assert.Equal("EndMusic_Part3", bgm.clip.name);
        Assert.Null(Find("ChantText"));
        Assert.Equal(3, Count("[sound] Bell"));
        Run("send EndGameManager Animation_AudioFadeOut", "send EndGameManager Animation_OnPart3Finished", "wait 2.9");
        // After the fade-out and Part3's end, the scene stays for 2.9 s with the BGM between 0.7
        // and 0.8, then returns to the menu by 3.1 s.
        Assert.InRange(bgm.volume, 0.7f, 0.8f);
        Assert.Equal("EndScene", SceneName);
        Run("wait 0.2");
        Assert.Equal("MainMenu", SceneName);
    }

    [Fact]
    public void GameTimeFollowsTheRunState()
    {
        Run("load Level01_Time");
        var fired = new List<int>();
        // The 0.5 s task counts game time: 1 s held at timeScale 0.1 is only 0.1 s, so it has not
        // fired yet; 0.6 s at full speed passes the mark, and it fires exactly once.
        GameManager.TimedTaskManagerInstance.AddTimeTask(level => fired.Add(level), 0.5f);
        Run("down Space", "wait 1");
        Assert.Equal(0.1f, Time.timeScale);
        Assert.Empty(fired);
        Run("up Space", "wait 0.6");
        Assert.Equal(1f, Time.timeScale);
        Assert.Single(fired);
        // Loading a level while Listening leaves the new level paused, with timeScale still at
        // 0.1.
        Run("down Space", "wait 0.1", "load Level02", "wait 0.1");
        Assert.Equal(GameRunState.Pause, GameManager.Instance.GameRunStateEnum);
        Assert.Equal(0.1f, Time.timeScale);
    }

    [Fact]
    public void EachSoundCategoryHasItsOwnSource()
    {
        Run("load Level01_Time");
        var audio = Get<AudioManager>("AudioManager");
        AudioManager.HealAudio();
        AudioManager.GetSpellAudio();
        // A one-sample Theme clip is registered under the BGM path so SetBGM can load it by name.
        Resources.Register("Audio/BGM/Theme", AudioClip.Create("Theme", 1, 1, 16000, false));
        audio.SetBGM("Theme", 0.5f);
        Run("send AudioManager PlayFootStep_Road", "send AudioManager PlayFootStep_Type");
        Assert.Equal(1, Count("[sound] FootStep/Step_Road_Type_"));
        Assert.Equal(1, Count("[sound] FootStep/Step_Type_"));
        Assert.Equal(1, Count("[sound] Theme"));
        var clips = new List<string>();
        // Each source is recorded as clip name plus "@" plus volume, so the checks show Heal and
        // GetSpell at 1 and the BGM at the 0.5 given; sources without a clip become "@" and their
        // volume.
        foreach (var source in audio.GetComponentsInChildren<AudioSource>()) clips.Add(source.clip?.name + "@" + source.volume);
        Assert.Contains("Heal@1", clips);
        Assert.Contains("GetSpell@1", clips);
        Assert.Contains("Theme@0.5", clips);
    }
}
