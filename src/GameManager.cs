/*
 * Holds the game-wide singleton state: the current run state, the player reference, the timed-task
 * manager and the events that voice recognition fires. Update sets the time scale from the run
 * state and feeds the scaled elapsed time to the timer manager, so scheduled tasks slow down along
 * with the game. Start passes the player model to the overlay UI and then sets the state to
 * NormalRunning.
 */
using System;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public static TimedTaskManager TimedTaskManagerInstance;

    [SerializeField, Header("该游戏的配置参数")]
    public GameConfigurationSetting GameConfigurationSettingInstance;

    [NonSerialized] public AudioRecognition AudioRecognitionReference;

    [NonSerialized] public float PlayerAverageVolume; //玩家平均声音强度

    [NonSerialized] public GameRunState GameRunStateEnum; //该游戏的运行状态

    [NonSerialized] public PlayerCharacterBehaviour PlayerCharacterBehaviourReference;

    #region 语音识别所引用的事件

    [NonSerialized] public OnCertainInputRecognizedEvent RecInput_haliluya_EventInstance =
        new OnCertainInputRecognizedEvent();

    [NonSerialized] public OnCertainInputRecognizedEvent RecInput_haliya_EventInstance =
        new OnCertainInputRecognizedEvent();

    [NonSerialized] public OnCertainInputRecognizedEvent RecInput_halo_EventInstance =
        new OnCertainInputRecognizedEvent();

    [NonSerialized] public OnCertainInputRecognizedEvent RecInput_haya_EventInstance =
        new OnCertainInputRecognizedEvent();

    [NonSerialized] public OnCertainInputRecognizedEvent RecInput_Failed_EventInstance =
        new OnCertainInputRecognizedEvent();

    #endregion


    private void Awake()
    {
        // A duplicate GameObject is destroyed and leaves the static TimedTaskManagerInstance as
        // it is.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        AudioRecognitionReference = GetComponentInChildren<AudioRecognition>();
        TimedTaskManagerInstance = new TimedTaskManager(this);
        // The scene needs an object tagged Player with a PlayerCharacterBehaviour at Awake; if no
        // tagged object is found, the GetComponent call throws.
        PlayerCharacterBehaviourReference = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerCharacterBehaviour>();
    }


    private void Start()
    {
        OverlayUIManager.OverlayUIManagerInstance.InitialByGameManager(PlayerCharacterBehaviourReference.GetPlayerModel());
        GameRunStateEnum = GameRunState.NormalRunning;
    }

    private float _currentTime;
    private void Update()
    {
        // 语音识别时影响游戏时间速率
        if (GameRunStateEnum == GameRunState.NormalRunning)
        {
            Time.timeScale = 1;
        }
        else if (GameRunStateEnum == GameRunState.Listening)
        {
            Time.timeScale = 0.1f;
        }

        // Time.deltaTime is scaled, so at a time scale of 0.1 a task with a 1-second delay takes
        // about 10 real seconds. In Pause the scale keeps its last value, because neither branch
        // above applies.
        _currentTime += Time.deltaTime;
        TimedTaskManagerInstance.Tick(_currentTime);
    }
}
