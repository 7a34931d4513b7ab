/*
 * Records a short voice command from the first listed microphone, measures how loud it was, sends
 * it to the speech recognizer and turns the recognized text into one of GameManager's input
 * events. Start picks the device and begins fetching an access token. StartVoiceInput starts
 * recording and sets RecognitionTaskFree to false. EndVoiceInput works only in the Listening
 * state: it stops the microphone, computes the volume and starts recognition. Only the recognition
 * callback sets RecognitionTaskFree back to true, so a new recording cannot start until the
 * previous result has been handled.
 */
using System;
using UnityEngine;
using Wit.BaiduAip.Speech;

public class AudioRecognition : MonoBehaviour
{
    //语音识别的相关秘钥
    public string APIKey = "";
    public string SecretKey = "";

    //识别任务暨麦克风设备是否空闲
    public bool RecognitionTaskFree = true;

    //麦克风设备的名字
    private string _microphoneDevice;

    private AudioClip _audioInputClipRecord;
    private Asr _asr;

    //录音的长度
    private int _recordAudioClipLength;

    void Start()
    {
        if (_microphoneDevice == null && Microphone.devices.Length > 0)
        {
            // With no microphone connected the devices array is empty and the device stays null.
            _microphoneDevice = Microphone.devices[0];
        }


        if (_asr == null)
        {
            // The recognizer is created once per component. The token request runs as a coroutine
            // on this component and does not hold up Start.
            _asr = new Asr(APIKey, SecretKey);
            StartCoroutine(_asr.GetAccessToken());
        }
    }


    public bool StartVoiceInput()
    {
        if (RecognitionTaskFree == true)
        {
            RecognitionTaskFree = false;
            if (_microphoneDevice == null)
            {
                Debug.LogError("没有获取到麦克风，出问题；");
            }

            Debug.Log("录制开始了");
            // Recording does not loop and uses a 10-second buffer at 16000 samples per second, so
            // speech longer than 10 seconds is cut off.
            _audioInputClipRecord = Microphone.Start(_microphoneDevice, false, 10, 16000);

            return true;
        }

        return false;
    }

    //从松开麦克风按钮到语音识别结束之间这一个时间内，玩家能够发出的指令
    public float EndVoiceInput()
    {
        if (GameManager.Instance.GameRunStateEnum == GameRunState.Listening)
        {
            Debug.Log("语音输入结束，正在等待结果");
            // Recording started at position 0 without looping, so the write position equals the
            // number of samples recorded; for example, 2 seconds gives 32000. It must be read
            // before Microphone.End.
            _recordAudioClipLength = Microphone.GetPosition(_microphoneDevice);

            // The volume is measured before Microphone.End, because GetAverageRecordVolumeInfo
            // reads the position again to find the recorded span.
            float averageVolume = GetAverageRecordVolumeInfo();
            Microphone.End(_microphoneDevice);
            Debug.Log("此次平均音量为" + averageVolume);
            byte[] pcm16Vocal = Asr.ConvertAudioClipToPCM16(_audioInputClipRecord);
            StartCoroutine(_asr.Recognize(pcm16Vocal,
                response =>
                {
                    RecognitionTaskFree = true;
                    Action_OnAudioRecognitionComplete(response.result);
                }));

            return averageVolume;
        }
        else
        {
            // Outside the Listening state nothing is stopped or sent, and RecognitionTaskFree
            // keeps its value.
            return 0.0f;
        }
    }

    /// <summary>
    /// Tests the candidate strings against four fixed groups in order. Each group is tried on all
    /// candidates before the next group starts, and the first match fires that group's event and
    /// returns. For example, one candidate containing both 好了 and 哈利亚 fires the haliya event,
    /// because that group is checked before the group holding 好了. If nothing matches, or if the
    /// array or its first entry is null, the failed event fires instead.
    /// </summary>
    public void Action_OnAudioRecognitionComplete(string[] recognitionResult)
    {
        if (recognitionResult != null)
        {
            if (recognitionResult[0] != null)
            {
                Debug.Log("识别完成，计算结果" + recognitionResult[0]);
                // The state goes back to NormalRunning before any event fires, so handlers see the
                // normal state; the null paths leave the state unchanged.
                GameManager.Instance.GameRunStateEnum = GameRunState.NormalRunning;
                for (int i = 0; i < recognitionResult.Length; i++)
                {
                    if (recognitionResult[i].Contains("哈利路亚") || recognitionResult[i].Contains("哈雷路亚") ||
                        recognitionResult[i].Contains("喂喂喂在吗") || recognitionResult[i].Contains("为为为在吗"))
                    {
                        GameManager.Instance.RecInput_haliluya_EventInstance.Invoke();
                        return;
                    }
                }

                for (int i = 0; i < recognitionResult.Length; i++)
                {
                    if (recognitionResult[i].Contains("哈里亚") ||
                        recognitionResult[i].Contains("哈利亚") ||
                        recognitionResult[i].Contains("海利亚") ||
                        recognitionResult[i].Contains("海里亚") ||
                        recognitionResult[i].Contains("海里呀") ||
                        recognitionResult[i].Contains("哈利呀"))
                    {
                        GameManager.Instance.RecInput_haliya_EventInstance.Invoke();
                        return;
                    }
                }

                for (int i = 0; i < recognitionResult.Length; i++)
                {
                    if (recognitionResult[i].Contains("黑楼") ||
                        recognitionResult[i].Contains("哈喽") ||
                        recognitionResult[i].Contains("哈啰") ||
                        recognitionResult[i].Contains("黑罗") ||
                        recognitionResult[i].Contains("嘿喽") ||
                        recognitionResult[i].Contains("黑路") ||
                        recognitionResult[i].Contains("哈勒") ||
                        recognitionResult[i].Contains("好饿") ||
                        recognitionResult[i].Contains("好了") ||
                        recognitionResult[i].Contains("好累") ||
                        recognitionResult[i].Contains("好嘞") ||
                        recognitionResult[i].Contains("好额") ||
                        recognitionResult[i].Contains("黑龙") ||
                        recognitionResult[i].Contains("黑罗") ||
                        recognitionResult[i].Contains("嗨喽") ||
                        recognitionResult[i].Contains("Hello")
                    )
                    {
                        GameManager.Instance.RecInput_halo_EventInstance.Invoke();
                        return;
                    }
                }

                for (int i = 0; i < recognitionResult.Length; i++)
                {
                    // This group only accepts candidates of at most three characters, so a longer
                    // sentence that just contains one of these pairs does not count as this
                    // command.
                    if (recognitionResult[i].Length <= 3)
                    {
                        if (recognitionResult[i].Contains("哈呀") ||
                        recognitionResult[i].Contains("嗨呀") ||
                        recognitionResult[i].Contains("还要") ||

                        recognitionResult[i].Contains("海牙") ||
                        recognitionResult[i].Contains("咬牙") ||
                        recognitionResult[i].Contains("好呀") ||
                        recognitionResult[i].Contains("嗨啊") ||
                        recognitionResult[i].Contains("好啊") ||
                        recognitionResult[i].Contains("哈压") ||
                        recognitionResult[i].Contains("哈亚")
                        )
                        {
                            GameManager.Instance.RecInput_haya_EventInstance.Invoke();
                            return;
                        }
                    }
                }
            }

            GameManager.Instance.RecInput_Failed_EventInstance.Invoke();
        }
        else
        {
            GameManager.Instance.RecInput_Failed_EventInstance.Invoke();
        }
    }

    //获得和呼吸强度成正相关的一个数值
    public float GetAverageRecordVolumeInfo()
    {
        float volume = 0;
        var data = new float[_recordAudioClipLength];
        // Start of the recorded span within the clip. For example, a length of 16000 with the
        // position still at 16000 gives 0. A negative value or an empty take means nothing usable
        // was recorded.
        int headPos = Microphone.GetPosition(_microphoneDevice) - _recordAudioClipLength;
        if (headPos < 0 || _recordAudioClipLength == 0)
        {
            Debug.Log("没录上");
            return 0;
        }

        _audioInputClipRecord.GetData(data, headPos);

        for (int i = 0; i < _recordAudioClipLength; ++i)
        {
            // Only the positive half of the waveform is summed. Dividing by all samples gives a
            // loudness-like value of about 0 to 49.5 after the ×99 scaling.
            if (data[i] >= 0)
            {
                // GetData gives samples from -1 to 1. For example, 16000 samples where 8000 are
                // 0.5 and the rest are negative sum to 4000, giving 4000 / 16000 × 99 = 24.75.
                volume += data[i];
            }
        }

        return (volume / _recordAudioClipLength) * 99;
    }
}
