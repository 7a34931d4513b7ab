/*
 * Runs the ending sequence, in which the player must speak a phrase, louder each time, to move an
 * animation through three stages before the game returns to the main menu. Update turns one hold
 * of Space into one recording through EndGameRec and keeps the average volume of the latest take
 * and of the one before it. EndGameRec answers asynchronously by invoking
 * RecInput_哈利路亚_EventInstance. Animation events open input and attach a stage handler to that
 * event. Each handler, if the new take was louder, closes input, detaches itself and fires the
 * next animator trigger, whose end event attaches the following handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wit.BaiduAip.Speech;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class EndGameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so that EndGameRec can read ReceiveRecrod and invoke the events without holding
    /// a reference; the last instance to wake replaces any earlier one.
    /// </summary>
    public static EndGameManager Instance;
    public EndGameRec EndGameRecReference;
    /// <summary>
    /// Gates both the Space-key recording in Update and whether EndGameRec forwards recognition
    /// results; it is true only while a stage is waiting for the phrase.
    /// </summary>
    public bool ReceiveRecrod = false;

    [SerializeField] private Image _targetImageReference;
    [SerializeField] private Text _targetText;
    [SerializeField] private Sprite _BlackSprite;
    [SerializeField] private Image _targetEffectImage;

    private Animator _selfAnimator;

    [SerializeField] private AudioSource _SEAudioSource;
    [SerializeField] private AudioSource _BGMAudioSource;

    /// <summary>
    /// _thisVoiceVolume is the average volume of the latest take, and _lastVoiceVolume is copied
    /// from it when a new take starts, so the stage handlers compare one take against the one
    /// before it.
    /// </summary>
    [SerializeField] private float _thisVoiceVolume;
    [SerializeField] private float _lastVoiceVolume;
    [SerializeField] private AudioClip _targetBGM;
    
    //一款游戏的诞生...Logo部分 || Part①
    public OnCertainInputRecognizedEvent RecInput_哈利路亚_EventInstance = new OnCertainInputRecognizedEvent();

    public OnCertainInputRecognizedEvent RecInput_Failed_EventInstance = new OnCertainInputRecognizedEvent();

    /// <summary>
    /// Holds the _currentTime value of the last accepted key press or of the key release; it is a
    /// time stamp, not an elapsed span.
    /// </summary>
    private float _timeSincePreviousInput;
    private float _currentTime;

    private void Awake()
    {
        Instance = this;

        _selfAnimator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        _currentTime += Time.deltaTime;


        if (ReceiveRecrod)
        {
            // A press is ignored while a release is still in its delay, so a take cannot restart
            // before EndVoiceInput has run. If EndGameRec refuses because the previous recognition
            // has not answered yet, the return below skips the rest of Update, DebugInput
            // included, for this frame.
            if (Input.GetKeyDown(KeyCode.Space) && !_tryEndRecord)
            {
                //Start Recording Anyway.
                if (EndGameRecReference.StartVoiceInput())
                {
                    // The previous take's volume is saved here, before the end-record branch
                    // overwrites _thisVoiceVolume with this take's average.
                    _lastVoiceVolume = _thisVoiceVolume;
                    _timeSincePreviousInput = _currentTime;

                    _recording = true;
                    StartCoroutine(ChangePanelColorToBright());
                }
                else
                {
                    //Too Broken!
                    return;
                }
            }

            if (_recording && Input.GetKeyUp(KeyCode.Space))
            {
                _tryEndRecord = true;
                _timeSincePreviousInput = _currentTime;
            }

            // Recording keeps running for 0.5 s after the key is released.
            if (_tryEndRecord && _currentTime - _timeSincePreviousInput > VoiceRecord_EndRecordDelay)
            {
                // EndVoiceInput only starts recognition; the average it returns is what the stage
                // handlers later compare with _lastVoiceVolume.
                _thisVoiceVolume = EndGameRecReference.EndVoiceInput();
                StartCoroutine(ChangePanelColorToClear());

                _tryEndRecord = false;
                _recording = false;
            }
        }

        
        DebugInput();
    }
    
    const float VoiceRecord_EndRecordDelay = 0.5f;
    private bool _recording = false;
    private bool _tryEndRecord = false;

    [SerializeField] private Color _targetEffectImageColor;
    private void DebugInput()
    {
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.Y))
        {
            // Fires the success event on every frame that both keys are held; the attached handler
            // still applies its louder-than-before check.
            RecInput_哈利路亚_EventInstance.Invoke();
        }
    }

    /// <summary>
    /// Each frame moves the colour 10% of the remaining way to the target, so after 20 frames about
    /// 0.9^20 ≈ 12% of the difference is left, which the final assignment snaps away.
    /// </summary>
    IEnumerator ChangePanelColorToBright()
    {
        for (int i = 0; i < 20; i++)
        {
            _targetEffectImage.color = Color.Lerp(_targetEffectImage.color, _targetEffectImageColor, 0.1f);
            yield return null;
        }
        _targetEffectImage.color = _targetEffectImageColor;
    }

    /// <summary>
    /// Uses the same 20-frame ease as ChangePanelColorToBright, but toward fully transparent.
    /// </summary>
    IEnumerator ChangePanelColorToClear()
    {
        for (int i = 0; i < 20; i++)
        {
            _targetEffectImage.color = Color.Lerp(_targetEffectImage.color, Color.clear, 0.1f);
            yield return null;
        }
        _targetEffectImage.color = Color.clear;
    }

    /// <summary>
    /// Animation event that ends part one: it shows the prompt on a black image, lowers the music
    /// to 0.85, opens voice input and attaches the first stage handler.
    /// </summary>
    public void Animation_OnPartIFinished() //动画Part I结束
    {
        _targetImageReference.sprite = _BlackSprite;
        
        _targetText.gameObject.SetActive(true);
        _BGMAudioSource.volume = 0.85f;
        //现在等待唱歌片段；
        ReceiveRecrod = true;

        RecInput_哈利路亚_EventInstance.AddListener(Action_SingForPart2_1);
    }

    void Action_SingForPart2_1()
    {
            // Passes only when this take was louder than the one before, e.g. 4.1 after 3.0. The
            // first take compares against the inspector value of _thisVoiceVolume.
            if (_thisVoiceVolume > _lastVoiceVolume)
            {
                // Closing input makes EndGameRec drop further results until the next
                // end-of-animation event reopens it, and removing the handler keeps a later
                // success from re-running this stage.
                ReceiveRecrod = false;
                _SEAudioSource.Play();
                _BGMAudioSource.volume = 0.65f;
                
                RecInput_哈利路亚_EventInstance.RemoveListener(Action_SingForPart2_1);

                _selfAnimator.SetTrigger("Part2_1");
        }
    }

    /// <summary>
    /// Animation event after Part2_1 that reopens input for the second take.
    /// </summary>
    void Animation_OnPart2_1Finished()
    {
        ReceiveRecrod = true;
        RecInput_哈利路亚_EventInstance.AddListener(Action_SingForPart2_2);
    }

    void Action_SingForPart2_2()
    {
          if (_thisVoiceVolume > _lastVoiceVolume)
          {
              ReceiveRecrod = false;
              _SEAudioSource.Play();
              _BGMAudioSource.volume = 0.35f;
              
              RecInput_哈利路亚_EventInstance.RemoveListener(Action_SingForPart2_2);
              _selfAnimator.SetTrigger("Part2_2");
          }
    }

    void Animation_OnPart2_2Finished()
    {
        ReceiveRecrod = true;
        RecInput_哈利路亚_EventInstance.AddListener(Action_SingForPart2_3);
    }

    /// <summary>
    /// Final stage: swaps the music to _targetBGM at full volume, hides the prompt and fires the
    /// Part3 animation.
    /// </summary>
    void Action_SingForPart2_3()
    {
        if (_thisVoiceVolume > _lastVoiceVolume)
        {
            ReceiveRecrod = false;
            _selfAnimator.SetTrigger("Part3");
            _BGMAudioSource.clip = _targetBGM;
            _BGMAudioSource.volume = 1f;
            _SEAudioSource.Play();
            _BGMAudioSource.Play();
            
            _targetText.gameObject.SetActive(false);


            RecInput_哈利路亚_EventInstance.RemoveListener(Action_SingForPart2_3);
        }
    }

    /// <summary>
    /// Animation event that loads MainMenu 3 s later through Invoke.
    /// </summary>
    public void Animation_OnPart3Finished()
    {
        Invoke(nameof(DelayReturn), 3f);
    }

    public void Animation_AudioFadeOut()
    {
        StartCoroutine(AudioFadeOutCoroutine());
    }

    /// <summary>
    /// 130 steps of 0.0077 remove about 1.0 volume over roughly 13 s, which takes full-volume music
    /// to silence; AudioSource clamps volume at 0 if it started lower.
    /// </summary>
    IEnumerator AudioFadeOutCoroutine()
    {
        for (int i = 0; i < 130; i++)
        {
            _BGMAudioSource.volume -= 0.0077f;

            yield return new WaitForSeconds(0.1f);
        }
    }

    private void DelayReturn()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
