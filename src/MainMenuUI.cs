/*
 * Drives the main menu sequence: a title screen, an intro dialogue, a voice tutorial, a closing
 * line, and the switch into the first level. The title button loads the first dialogue, an
 * animation event shows it, and clicking through it opens the tutorial, where holding Space
 * records a take through MainMenuAudioRec. Recognition events mark the two short chants as done,
 * and only then is the 哈利路亚 listener added. That chant tells PlayerAverageVolume to average the
 * stored volumes and shows the last line, after which an animator trigger and a second animation
 * event start the level load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuUI : MonoBehaviour
{
    /// <summary>
    /// Button_ClickDialogue uses this to decide what follows the last line. It is assigned only in
    /// Action_Finish_HALILUYA_Input, so until then it holds the enum's default value.
    /// </summary>
    private MainMenuPhaseEnum _currentMainMenuPhase;
    [SerializeField] private Color _backgounrdImageTargetColor;
    [SerializeField] private Image BackgroundImage;
    [Space]
    [Header("###########标题部分##########")]
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private GameObject _titleGameObject;

    [Space] [Header("###########教学部分##########")] 
    [SerializeField] private GameObject tutorialGO;
    [SerializeField] private GameObject _ha_ResultGO;
    [SerializeField] private GameObject _halo_ResultGO;
    [SerializeField] private GameObject _haliluya_GuidGO;
    [SerializeField] private GameObject _haliluya_ResultGO;

    [Space]
    [Header("###########对话和动画部分##########")]
    [SerializeField] private Sprite _phase2Sprite;
    [SerializeField] private Image animationHolderImage;
    private int _currentDialogueIndex;
    [SerializeField] private GameObject _dialogeGO;
    [SerializeField] private Text dialogueText, dialogueNameText;
    [SerializeField] private GameObject _animationHolderGO;

    [Space]
    [Header("############其他参数引用########")]
    public bool _IsReadyForStartGame;
    public PlayerAverageVolume _playerAverageVolumeReference;
    
    public int RecTime;

    private List<DialogueInMainMenu> DialogueInMainMenuList = new();
    private Animator _mainMenuAnimator;
    /// <summary>
    /// Stores one volume per recorded take, indexed by RecTime at the moment recording ends.
    /// </summary>
    private float[] _resultVolumeArray = new float[3];

    /// <summary>
    /// Each chant is counted once, and _haliluyaHasShow keeps the 哈利路亚 listener from being added
    /// twice.
    /// </summary>
    private bool _ha_Finished, _halo_Finished, _haliluyaHasShow;

    /// <summary>
    /// _currentTime accumulates frame time. _timeSincePreviousInput stores its value when a take
    /// starts, so their difference is the take's age.
    /// </summary>
    private float _currentTime, _timeSincePreviousInput;

    /// <summary>
    /// _recording is true from a successful StartVoiceInput until the take is ended. _tryEndRecord
    /// is set when Space is released and blocks a new take until the end step runs.
    /// </summary>
    private bool _tryEndRecord, _recording;

    // Start is called before the first frame update
    void Start()
    {
        // RecTime counts the short chants recognized, each once. It also indexes the three volume
        // slots, so it must stay below 3 whenever a recording ends.
        MainMenuManager.Instance.RecInput_哈_EventInstance.AddListener(() =>
        {
            if (!_ha_Finished) RecTime++;
            Action_Finish_HA_Input();
        });
        MainMenuManager.Instance.RecInput_嘿喽_EventInstance.AddListener(() =>
        {
            if (!_halo_Finished) RecTime++;
            Action_Finish_HALO_Input();
        });
        _mainMenuAnimator = GetComponent<Animator>();
        tutorialGO.SetActive(false);
        _dialogeGO.SetActive(false);
        _animationHolderGO.SetActive(false);
        _titleGameObject.SetActive(true);
    }

    private void Action_Finish_HA_Input()
    {
        _ha_Finished = true;
        _ha_ResultGO.SetActive(true);
        CheckAndShowHaliluyaGO();
    }

    private void Action_Finish_HALO_Input()
    {
        _halo_Finished = true;
        _halo_ResultGO.SetActive(true);
        CheckAndShowHaliluyaGO();
    }

    private void CheckAndShowHaliluyaGO()
    {
        // Both short chants must be done. The flag makes this branch run once even though both
        // finish methods call it.
        if (_haliluyaHasShow == false && _ha_Finished && _halo_Finished)
        {
            _haliluyaHasShow = true;
            _haliluya_GuidGO.SetActive(true);
            MainMenuManager.Instance.RecInput_哈利路亚_EventInstance
                .AddListener(Action_Finish_HALILUYA_Input);
        }
    }

    private void Action_Finish_HALILUYA_Input()
    {
        // Setting IsDone makes PlayerAverageVolume average the three stored volumes on its next
        // Update.
        _playerAverageVolumeReference.IsDone = true;
        tutorialGO.SetActive(false);
        _animationHolderGO.SetActive(true);
        // Resetting the index and phase before showing the one-line list means the next click
        // reaches Count and goes to DialogueEndAndStartGame.
        DialogueInMainMenuList.Clear();
        _currentDialogueIndex = 0;
        _currentMainMenuPhase = MainMenuPhaseEnum.Phase2_AfterTutorial;
        DialogueInMainMenuList.Add(new DialogueInMainMenu { Name = "修女", Content = "请多加小心。" });
        _dialogeGO.SetActive(true);
        UpdateDialogue_MainMenu();
        animationHolderImage.sprite = _phase2Sprite;
    }


    // Update is called once per frame
    void Update()
    {
        _currentTime += Time.deltaTime;
        if (_IsReadyForStartGame)
        {
            // A take starts only when Space goes down and no end is pending. If the recognizer is
            // still busy, the rest of this frame is skipped.
            if (Input.GetKeyDown(KeyCode.Space) && _tryEndRecord == false)
            {
                if (MainMenuManager.Instance.AudioRecReference.StartVoiceInput())
                {
                    StartCoroutine(ChangePanelColorToBright());
                    _timeSincePreviousInput = _currentTime;
                    _recording = true;
                }
                else
                {
                    return;
                }
            }

            if (_recording)
            {
                if (Input.GetKeyUp(KeyCode.Space))
                {
                    _tryEndRecord = true;
                }
            }

            // The take ends only after Space has been released and more than 0.5 s have passed
            // since it began, so a quick tap still records about half a second.
            if (_tryEndRecord && (_currentTime - _timeSincePreviousInput) > 0.5f)
            {
                // A failed take leaves RecTime unchanged, so the next take overwrites the same
                // slot.
                _resultVolumeArray[RecTime] = MainMenuManager.Instance.AudioRecReference.EndVoiceInput();
                StartCoroutine(ChangePanelColorToDark());
                _tryEndRecord = false;
                _recording = false;
                _playerAverageVolumeReference._finalVolumeArray[RecTime] = _resultVolumeArray[RecTime];
            }
        }
    }

    /// <summary>
    /// 开始新游戏
    /// </summary>
    public void Button_StartNewGame()
    {
        StartCoroutine(ChangeScene());
    }

    public void Button_TitleStartGame()
    {
        _audioSource.volume = 0.075f;
        // Recording stays off during the intro dialogue, and DialogueEndAndShowTutorial turns it
        // back on.
        _IsReadyForStartGame = false;
        _titleGameObject.SetActive(false);
        _animationHolderGO.SetActive(true);
        DialogueInMainMenuList.Clear();
        // The list is replaced rather than refilled, and the index is reset only when
        // AE_BeginAnimationClip1End shows the dialogue.
        DialogueInMainMenuList = new() {new DialogueInMainMenu {Name = "修女", Content = "你来了，我最亲爱的孩子。"},
            new DialogueInMainMenu {Name = "修女", Content = "主诞生后，为世人带来温暖，救世人于苦难之中，使聋人复听，盲人重见光明…"},
            new DialogueInMainMenu {Name = "修女", Content = "然而，人们的无知与怨恨…使得那本不该承受的厄难重现于世。"},
            new DialogueInMainMenu
                {
                    Name = "修女",
                    Content = "孩子，这些咒语会给予你力量，去拯救那些苦难之中的人们，去驱除你所见的邪恶，去寻找厄难中的弥赛亚吧，弥赛亚将指引人们逃出末世。"
                },
        };
    }

    public void Button_QuitGame()
    {
        Application.Quit();
    }

    public void Button_ClickDialogue()
    {
        _currentDialogueIndex++;
        // Reaching Count means the last line has been passed, and the phase decides whether the
        // tutorial opens or the closing animation starts.
        if (_currentDialogueIndex == DialogueInMainMenuList.Count)
        {
            if (_currentMainMenuPhase == MainMenuPhaseEnum.Phase1_BeforeTutorial) //读完第一段，进入教学环节
            {
                DialogueEndAndShowTutorial();
            }
            else if (_currentMainMenuPhase == MainMenuPhaseEnum.Phase2_AfterTutorial) //读完第二段，进入游戏
            {
                DialogueEndAndStartGame();
            }
        }
        else
        {
            UpdateDialogue_MainMenu();
        }
    }

    /// <summary>
    /// 用于动画事件，在第一段动画播出结束时呼叫
    /// </summary>
    public void AE_BeginAnimationClip1End()
    {
        _dialogeGO.SetActive(true);
        _currentDialogueIndex = 0;
        UpdateDialogue_MainMenu();
    }

    /// <summary>
    /// 用于动画事件，在第二段动画播出结束时呼叫
    /// </summary>
    public void AE_BeginAnimationClip2End()
    {
        Button_StartNewGame();
    }

    private void DialogueEndAndShowTutorial()
    {
        _dialogeGO.SetActive(false);
        tutorialGO.SetActive(true);
        _animationHolderGO.SetActive(false);
        DialogueInMainMenuList.Clear();
        _currentDialogueIndex = 0;
        _IsReadyForStartGame = true;
    }

    private void DialogueEndAndStartGame()
    {
        _dialogeGO.SetActive(false);
        _mainMenuAnimator.SetTrigger("Clip1Done");
    }

    private void UpdateDialogue_MainMenu()
    {
        dialogueText.text = DialogueInMainMenuList[_currentDialogueIndex].Content;
        dialogueNameText.text = DialogueInMainMenuList[_currentDialogueIndex].Name;
    }

    private IEnumerator ChangeScene()
    {
        yield return new WaitForSeconds(2.2f);
        SceneManager.LoadScene("Level01_Time");
    }

    private IEnumerator ChangePanelColorToBright()
    {
        // Moving 10% of the remaining gap each frame for twenty frames leaves about 0.9^20 ≈ 12%
        // of it, so the final assignment snaps to the target color.
        for (int i = 0; i < 20; i++)
        {
            BackgroundImage.color =
                Color.Lerp(BackgroundImage.color, _backgounrdImageTargetColor, 0.1f);
            yield return null;
        }

        BackgroundImage.color = _backgounrdImageTargetColor;
    }

    private IEnumerator ChangePanelColorToDark()
    {
        for (int i = 0; i < 20; i++)
        {
            BackgroundImage.color =
                Color.Lerp(BackgroundImage.color, Color.black, 0.1f);
            yield return null;
        }

        BackgroundImage.color = Color.black;
    }
}
