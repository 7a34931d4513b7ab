/*
 * Records one microphone take at a time, measures its average level, sends it to speech
 * recognition and tells EndGameManager whether any returned text contains one of the listed
 * phrases. StartVoiceInput and EndVoiceInput are called in pairs. RecognitionTaskFree is cleared
 * when a take starts and set again only in the recognition callback, so a new take cannot begin
 * before the previous result arrives. Results are dropped unless
 * EndGameManager.Instance.ReceiveRecrod is true; otherwise a match raises that manager's success
 * event and anything else raises its failure event.
 */
using Wit.BaiduAip.Speech;
using UnityEngine;
using System;
using UnityEngine.Events;

public class EndGameRec : MonoBehaviour
{
    public string APIKey = ""; //APPID/API Key/Secert Key
    public string SecretKey = ""; //APPID/API Key/Secert Key
    /// <summary>
    /// Cleared by StartVoiceInput and set back to true only when the Recognize callback runs.
    /// </summary>
    public bool RecognitionTaskFree = true;
    
    /// <summary>
    /// With no microphone present the device stays null, and StartVoiceInput reports it. The null
    /// check on _microphoneDevice only skips this assignment when the device was already set.
    /// </summary>
    void Start()
    {
        if (_microphoneDevice == null && Microphone.devices.Length > 0)
        {
            _microphoneDevice = Microphone.devices[0];
        }

        if (_asr == null)
        {
            _asr = new Asr(APIKey, SecretKey);
            StartCoroutine(_asr.GetAccessToken());
        }
    }

    #region 音频录制
    private string _microphoneDevice;
    private AudioClip _audioInputClipRecord;
    private Asr _asr; //语音识别对象
    private int _recordAudioClipLength;

    /// <summary>
    /// 开始记录
    /// </summary>
    public bool StartVoiceInput() //开始录制
    {
        if (RecognitionTaskFree)
        {
            RecognitionTaskFree = false;
            if (_microphoneDevice == null)
            {
                Debug.LogError("没有获取到麦克风，出问题；");
            }
            Debug.Log("录制开始了");
            //AudioClip型，10s时长，16000样本/s
            _audioInputClipRecord = Microphone.Start(_microphoneDevice, false, 10, 16000);
            return true; //TryStartRecord.
        }
        else
        {
            return false;
        }
    }

    //结束录制，并且执行API.
    public float EndVoiceInput()   //结束录制
    {
        Debug.Log("语音输入结束，正在等待结果");

        // The write position is read before Microphone.End and gives the number of samples
        // recorded so far, e.g. 24000 after 1.5 s.
        _recordAudioClipLength = Microphone.GetPosition(_microphoneDevice);
        float obtainedAverageVolume = GetAverageRecordVolumeInfo(); //得到音量
        Microphone.End(_microphoneDevice);

        Debug.Log("此次平均音量为" + obtainedAverageVolume);
        
        //这个语音识别只能识别PCM16的二进制流数据，所以我们需要把AudioClip中存储的数据转换为二进制
        byte[] pcm16Vocal = Asr.ConvertAudioClipToPCM16(_audioInputClipRecord);
       
        //执行识别请求，得到识别结果后会调用回调函数
        //识别前还可以加多几个参数，如识别语言type等，这个通过查看文档进行更改（set_dev_pid等方法，在Asr.cs中）
        //也可以加入错误处理函数，这里只处理识别成功后的回调处理函数
        StartCoroutine(_asr.Recognize(pcm16Vocal, response =>
        {
            // Frees the recorder for the next take before the result is handled.
            RecognitionTaskFree = true;
            Action_OnAudioRecognitionComplete(response.result);
        }));
        return obtainedAverageVolume;
    }

    public void Action_OnAudioRecognitionComplete(string[] recognitionResult) //除非EndGameManager在录制，否则不接受任何方法。
    {
        // Results that arrive while no stage is waiting are discarded without raising either
        // event.
        if (EndGameManager.Instance.ReceiveRecrod)
        {
            if (recognitionResult != null)
            {
                // Once the first entry exists the whole array is searched, and the first entry
                // containing any listed phrase raises success and returns, so success fires at
                // most once per response.
                if (recognitionResult[0] != null) //触发少量Bug.
                {
                    Debug.Log("识别完成，计算结果" + recognitionResult[0]);
                    //这里查看的是数组的第0个，即识别出的最正确的结果
                    //也可以循环输出数组中的全部识别结果：
                    for (int i = 0; i < recognitionResult.Length; i++)
                    {
                        if (recognitionResult[i].Contains("哈利路亚") || recognitionResult[i].Contains("哈雷路亚") || recognitionResult[i].Contains("喂喂喂在吗") || recognitionResult[i].Contains("为为为在吗") || recognitionResult[i].Contains("阿里路亚") || recognitionResult[i].Contains("阿利路亚") || recognitionResult[i].Contains("啊里路亚") || recognitionResult[i].Contains("啊利路亚"))
                        {
                            EndGameManager.Instance.RecInput_哈利路亚_EventInstance.Invoke();
                            return;
                        }
                    }
                }

                // Reached when no entry matched or when the first entry was null.
                EndGameManager.Instance.RecInput_Failed_EventInstance.Invoke();
            }
            else
            {
                EndGameManager.Instance.RecInput_Failed_EventInstance.Invoke();
            }
        }
    }

    private float GetAverageRecordVolumeInfo()
    {
        float totalVolume = 0;
        float[] waveData = new float[_recordAudioClipLength]; // 获取该类型的音频样本内部数据
        // Equals 0 when GetPosition still returns the same value, so reading starts at sample 0.
        int startPosition = Microphone.GetPosition(_microphoneDevice) - _recordAudioClipLength;
        // An empty take returns 0 before GetData is called, so the division below never divides by
        // zero; a negative start position also returns 0.
        if (startPosition < 0 || _recordAudioClipLength == 0)
        {
            Debug.Log("没录上");
            return 0;
        }

        _audioInputClipRecord.GetData(waveData, startPosition); //获取刚刚录的音频样本
        // Negative samples add nothing but still count in the divisor. For example, 16000 samples
        // whose positive values sum to 800 give 800 / 16000 × 99 = 4.95.
        for (int i = 0; i < _recordAudioClipLength; i++)
        {
            if (waveData[i] >= 0)  //只接受音量大于等于0的情况
            {
                totalVolume += waveData[i];
            }
        }
        
        //宝贵经验：AudioClip中的Max是0.99左右，0.99*100==99
        return (totalVolume / _recordAudioClipLength) * 99; //*100换算为0-99级别的音量。改这里的倍数。
    }
    #endregion
}
