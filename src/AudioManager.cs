/*
 * Plays the game's sound effects and background music through one static instance that Awake
 * assigns. Awake adds eight AudioSource components to its own GameObject and loads the effect
 * clips from Resources, so each static play method only puts a clip on its source and calls Play.
 * The normal shot, the true shot and the AOE effect share playerSource, so starting one replaces
 * and restarts whatever that source was playing; the other sounds each have their own source. The
 * static methods need Awake to have run first, while SetBGM and the two footstep methods need a
 * reference to the component.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    //单例模式的管理器
    private static AudioManager _audioManager;

    private void Awake()
    {
        _audioManager = this;

        // Each source plays one clip at a time, so sounds on different sources can be heard
        // together, while a new clip on the same source cuts off the old one.
        playerSource = gameObject.AddComponent<AudioSource>();
        commonEnemySource = gameObject.AddComponent<AudioSource>();
        longDistanceEnemySource = gameObject.AddComponent<AudioSource>();
        healSource = gameObject.AddComponent<AudioSource>();
        getSpellSource = gameObject.AddComponent<AudioSource>();
        _BGMAS = gameObject.AddComponent<AudioSource>();
        StepSEAS_Road = gameObject.AddComponent<AudioSource>();
        StepSEAS_Type = gameObject.AddComponent<AudioSource>();


        //由于很多任务是预制体可以随时调用这种方式获取音频

        NormalShootClip = Resources.Load<AudioClip>("Audio/SE/NormalShoot");
        TrueShootClip = Resources.Load<AudioClip>("Audio/SE/TrueShoot");
        CommonEnemyAttackClip = Resources.Load<AudioClip>("Audio/SE/enemyAttack");
        LongDistanceEnemyAttackClip = Resources.Load<AudioClip>("Audio/SE/火球");
        HealClip = Resources.Load<AudioClip>("Audio/SE/Heal");
        _GetSpellClip = Resources.Load<AudioClip>("Audio/SE/GetSpell");
        aoeSpellClip = Resources.Load<AudioClip>("Audio/SE/更有氛围的火球");
        Step_Road0 = Resources.Load<AudioClip>("Audio/SE/FootStep/Step_Road_Type_0");
        Step_Road1 = Resources.Load<AudioClip>("Audio/SE/FootStep/Step_Road_Type_1");
        Step_Road2 = Resources.Load<AudioClip>("Audio/SE/FootStep/Step_Road_Type_2");
        Step_Road3 = Resources.Load<AudioClip>("Audio/SE/FootStep/Step_Road_Type_3");
        // This array of the four loaded clips replaces the empty four-slot array from the field
        // initializer; a missing clip path leaves a null entry, because Resources.Load returns
        // null when nothing is found.
        stepRoadArray = new[] { Step_Road0, Step_Road1, Step_Road2, Step_Road3 };
        Step_Type0 = Resources.Load<AudioClip>("Audio/SE/FootStep/Step_Type_0");
        Step_Type1 = Resources.Load<AudioClip>("Audio/SE/FootStep/Step_Type_1");
        Step_Type2 = Resources.Load<AudioClip>("Audio/SE/FootStep/Step_Type_2");
        Step_Type3 = Resources.Load<AudioClip>("Audio/SE/FootStep/Step_Type_3");
        stepTypeArray = new[] { Step_Type0, Step_Type1, Step_Type2, Step_Type3 };
    }

    #region 音频部分的挂载

    //玩家普通攻击
    private AudioClip NormalShootClip;

    //玩家真实攻击
    private AudioClip TrueShootClip;

    //普通敌人攻击的语音
    private AudioClip CommonEnemyAttackClip;

    //远程敌人攻击的语音
    private AudioClip LongDistanceEnemyAttackClip;

    //(玩家)回血的语音
    private AudioClip HealClip;

    //获得东西
    private AudioClip _GetSpellClip;

    //AOE
    private AudioClip aoeSpellClip;


    //脚步声
    private AudioClip Step_Road0;
    private AudioClip Step_Road1;
    private AudioClip Step_Road2;
    private AudioClip Step_Road3;
    private AudioClip Step_Type0;
    private AudioClip Step_Type1;
    private AudioClip Step_Type2;
    private AudioClip Step_Type3;




    //玩家音频
    private AudioSource playerSource;

    //普通敌人音频的播放
    private AudioSource commonEnemySource;

    //远程敌人音频的播放
    private AudioSource longDistanceEnemySource;

    //(玩家)回血播放
    private AudioSource healSource;

    //获得东西
    private AudioSource getSpellSource;

    //背景音乐
    private AudioSource _BGMAS;


    //脚步声
    private AudioSource StepSEAS_Road;
    private AudioSource StepSEAS_Type;

    #endregion


    #region 各音频的管理方法

    //玩家普通射击播放方法
    public static void PlayerNormalShootAudio()
    {

        _audioManager.playerSource.clip = _audioManager.NormalShootClip;
        _audioManager.playerSource.Play();
    }

    //玩家真射击方法，发出真相的命令时音效
    public static void PlayerTrueShootAudio()
    {
        _audioManager.playerSource.clip = _audioManager.TrueShootClip;
        _audioManager.playerSource.Play();
    }


    //普通敌人攻击音频播放
    public static void CommonEnemyAttackAudio()
    {
        _audioManager.commonEnemySource.clip = _audioManager.CommonEnemyAttackClip;
        _audioManager.commonEnemySource.Play();
    }

    //远程敌人攻击音频播放
    public static void LongDistanceEnemyAttackAudio()
    {
        _audioManager.longDistanceEnemySource.clip = _audioManager.LongDistanceEnemyAttackClip;
        _audioManager.longDistanceEnemySource.Play();
    }

    //回血的方法
    public static void HealAudio()
    {
        _audioManager.healSource.clip = _audioManager.HealClip;
        _audioManager.healSource.Play();
    }

    //获得道具音效
    public static void GetSpellAudio()
    {
        _audioManager.getSpellSource.clip = _audioManager._GetSpellClip;
        _audioManager.getSpellSource.Play();
    }

    //AOE方法
    public static void AOEAudio()
    {
        // This shares playerSource with both shooting sounds, so an AOE played right after a shot
        // stops that shot.
        _audioManager.playerSource.clip = _audioManager.aoeSpellClip;
        _audioManager.playerSource.Play();
    }

    //背景音乐

    public void SetBGM(string nameInFolder, float volume = 1.0f)
    {
        // The clip is loaded again on every call from Audio/BGM plus the given name; replacing the
        // clip stops the earlier music, and the volume applies to this source only.
        _BGMAS.clip = Resources.Load<AudioClip>("Audio/BGM/" + nameInFolder);
        _BGMAS.volume = volume;
        _BGMAS.Play();
    }


    //播放脚步声的方法

    private AudioClip[] stepRoadArray = new AudioClip[4];

    private AudioClip[] stepTypeArray = new AudioClip[4];

    public void PlayFootStep_Road()
    {
        // Random.Range with int arguments excludes the upper bound, so the index is 0 to 3 for a
        // four-element array.
        StepSEAS_Road.clip = stepRoadArray[Random.Range(0, stepRoadArray.Length)];
        StepSEAS_Road.Play();
    }


    public void PlayFootStep_Type()
    {
        // One of the four clips is picked at random on each step, so two steps in a row can use
        // the same clip.
        StepSEAS_Type.clip = stepTypeArray[Random.Range(0, stepTypeArray.Length)];
        StepSEAS_Type.Play();
    }



    #endregion


}
