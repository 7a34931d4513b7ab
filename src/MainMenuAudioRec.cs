/*
 * Records short microphone takes for the main menu, measures their loudness and passes them to the
 * Asr recognizer, then sorts the returned text into one of four MainMenuManager events. Start
 * picks the first microphone and starts an access-token request. StartVoiceInput and EndVoiceInput
 * are used as a pair. RecognitionTaskFree is cleared when a take starts and set again only in the
 * recognizer callback, so it blocks a new take until the previous result has arrived.
 */
using System;
using UnityEngine;
using Wit.BaiduAip.Speech;

public class MainMenuAudioRec : MonoBehaviour
{
    /// <summary>
    /// The key and secret are read only when the Asr instance is built in Start, so changing them
    /// afterwards has no effect on this component.
    /// </summary>
    public string APIKey = "";

    public string SecretKey = "";

    /// <summary>
    /// StartVoiceInput returns false for as long as this is false.
    /// </summary>
    public bool RecognitionTaskFree = true;

    private string _microphoneDevice;
    private AudioClip _audioInputClipRecord;
    private Asr _asr;
    private float currentVolume;
    /// <summary>
    /// Holds the microphone sample position read at the end of a take. It sizes the buffer in
    /// GetAverageRecordVolumeInfo and is the sample count that the average divides by.
    /// </summary>
    private int _recordAudioClipLength;

    // Start is called before the first frame update
    void Start()
    {
        if (_microphoneDevice == null && Microphone.devices.Length > 0)
        {
            // Reads index 0 of the device list; with no microphone present the device stays null.
            _microphoneDevice = Microphone.devices[0];
        }

        if (_asr == null)
        {
            _asr = new Asr(APIKey, SecretKey);
            // The token fetch runs as a coroutine on this component, so Start returns before it
            // completes.
            StartCoroutine(_asr.GetAccessToken());
        }
    }

    /// <summary>
    /// Begins a new take and returns true only when no recognition is pending. A missing microphone
    /// is logged, but Microphone.Start is still called with the null device name.
    /// </summary>
    public bool StartVoiceInput()
    {
        if (RecognitionTaskFree)
        {
            RecognitionTaskFree = false;
            if (_microphoneDevice == null)
            {
                Debug.LogError("没有获取到麦克风，出问题；");
            }

            Debug.Log("录制开始了");
            // The clip does not loop, and its 10 s buffer at 16000 Hz holds at most 160000
            // samples.
            _audioInputClipRecord = Microphone.Start(_microphoneDevice, false, 10, 16000);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ends the current take. It reads how far the clip was written and averages the volume before
    /// stopping the microphone, then converts the clip to 16-bit PCM and starts recognition. The
    /// average is returned at once, while the text arrives later through the callback.
    /// </summary>
    public float EndVoiceInput()
    {
        Debug.Log("语音输入结束，正在等待结果");
        // The position is read while the device is still recording, and GetAverageRecordVolumeInfo
        // also reads it again before Microphone.End below.
        _recordAudioClipLength = Microphone.GetPosition(_microphoneDevice);
        float averageVolume = GetAverageRecordVolumeInfo();
        Microphone.End(_microphoneDevice);
        Debug.Log("此次平均音量为" + averageVolume);
        byte[] encoded =
            Asr.ConvertAudioClipToPCM16(_audioInputClipRecord);
        StartCoroutine(_asr.Recognize(encoded,
            response =>
            {
                // The gate reopens only when a response arrives. If the callback never runs,
                // StartVoiceInput keeps returning false.
                RecognitionTaskFree = true;
                Action_OnAudioRecognitionComplete(response.result);
            }));
        return averageVolume;
    }

    /// <summary>
    /// Matches results in priority order: phrases for RecInput_哈利路亚 first, then RecInput_嘿喽, then
    /// RecInput_哈. The first match invokes its event and returns. Anything else, including a null
    /// array, invokes RecInput_Failed.
    /// </summary>
    public void Action_OnAudioRecognitionComplete(string[] recognitionResult)
    {
        if (recognitionResult != null)
        {
            // A null first entry skips all three matching passes and falls through to the failed
            // event.
            if (recognitionResult[0] != null)
            {
                Debug.Log("识别完成，计算结果" + recognitionResult[0]);
                //判断识别结果
                for (int i = 0; i < recognitionResult.Length; i++)
                {
                    if (recognitionResult[i].Contains("哈利路亚") ||
                        recognitionResult[i].Contains("哈雷路亚") || recognitionResult[i].Contains("喂喂喂在吗") ||
                        recognitionResult[i].Contains("为为为在吗") ||
                        recognitionResult[i].Contains("阿里路亚") || recognitionResult[i].Contains("阿利路亚") ||
                        recognitionResult[i].Contains("啊里路亚") || recognitionResult[i].Contains("啊利路亚"))
                    {
                        MainMenuManager.Instance.RecInput_哈利路亚_EventInstance.Invoke();
                        return;
                    }
                }

                for (int i = 0; i < recognitionResult.Length; i++)
                {
                    if (recognitionResult[i].Contains("黑楼") ||
                        recognitionResult[i].Contains("哈喽") || recognitionResult[i].Contains("哈啰") ||
                        recognitionResult[i].Contains("黑罗") ||
                        recognitionResult[i].Contains("嘿喽") || recognitionResult[i].Contains("黑路") ||
                        recognitionResult[i].Contains("哈勒") || recognitionResult[i].Contains("好饿") ||
                        recognitionResult[i].Contains("好了") || recognitionResult[i].Contains("好累") ||
                        recognitionResult[i].Contains("好嘞") || recognitionResult[i].Contains("好额") ||
                        recognitionResult[i].Contains("黑龙") || recognitionResult[i].Contains("黑罗") ||
                        recognitionResult[i].Contains("嗨喽") || recognitionResult[i].Contains("Hello"))
                    {
                        MainMenuManager.Instance.RecInput_嘿喽_EventInstance.Invoke();
                        return;
                    }
                }

                for (int i = 0; i < recognitionResult.Length; i++)
                {
                    // The length limit applies only to this last pass. For example, a
                    // three-character result containing a listed phrase matches, while a
                    // four-character result with the same phrase does not.
                    if (recognitionResult[i].Length <= 3)
                    {
                        if (recognitionResult[i].Contains("哈呀") || recognitionResult[i].Contains("嗨呀") ||
                            recognitionResult[i].Contains("还要") ||
                            recognitionResult[i].Contains("海牙") || recognitionResult[i].Contains("咬牙") ||
                            recognitionResult[i].Contains("好呀") ||
                            recognitionResult[i].Contains("嗨啊") || recognitionResult[i].Contains("好啊") ||
                            recognitionResult[i].Contains("哈压") || recognitionResult[i].Contains("哈亚"))
                        {
                            MainMenuManager.Instance.RecInput_哈_EventInstance.Invoke();
                            return;
                        }
                    }
                }
            }

            MainMenuManager.Instance.RecInput_Failed_EventInstance.Invoke();
        }
        else
        {
            MainMenuManager.Instance.RecInput_Failed_EventInstance.Invoke();
        }
    }

    /// <summary>
    /// Sums only the non-negative samples of the take and scales their mean by 99. For example,
    /// 16000 samples whose positive values add up to 800 give 800 / 16000 * 99 = 4.95.
    /// </summary>
    public float GetAverageRecordVolumeInfo()
    {
        float recordVolumeInfo = 0;
        float[] waveData = new float[_recordAudioClipLength];
        // The start offset is the current position minus the length. A negative offset or an
        // empty take means nothing was captured, and the method returns 0.
        int startPosition = Microphone.GetPosition(_microphoneDevice) - _recordAudioClipLength;
        if (startPosition < 0 || _recordAudioClipLength == 0)
        {
            Debug.Log("没录上");
            return 0;
        }

        // The buffer length equals the take length, so GetData fills it from startPosition onward.
        _audioInputClipRecord.GetData(waveData, startPosition);
        for (int j = 0; j < _recordAudioClipLength; j++)
        {
            if (waveData[j] >= 0)
            {
                recordVolumeInfo += waveData[j];
            }
        }

        return (recordVolumeInfo / _recordAudioClipLength) * 99f;
    }
}
