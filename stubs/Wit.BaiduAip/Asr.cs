// Stand-in for the speech-recognition client Wit.BaiduAip.Speech.Asr (a remote service that can't be
// had here): recognition answers with the text the start gave for the next recognition, once.
using System;
using System.Collections;
using UnityEngine;

namespace Wit.BaiduAip.Speech
{
    public class AsrResponse
    {
        public string[] result;
    }

    public class Asr
    {
        /// <summary>The text the next recognition answers; null answers no result.</summary>
        public static string NextResult;

        public Asr(string apiKey, string secretKey)
        {
        }

        public IEnumerator GetAccessToken()
        {
            yield break;
        }

        /// <summary>Calls back one frame later.</summary>
        public IEnumerator Recognize(byte[] data, Action<AsrResponse> callback)
        {
            string text = NextResult;
            NextResult = null;
            yield return null;
            callback(new AsrResponse { result = text == null ? null : new[] { text } });
        }

        /// <summary>16-bit little-endian PCM of the clip's samples.</summary>
        public static byte[] ConvertAudioClipToPCM16(AudioClip clip)
        {
            var samples = new float[clip.samples * clip.channels];
            clip.GetData(samples, 0);
            var pcm = new byte[samples.Length * 2];
            for (int i = 0; i < samples.Length; i++)
            {
                short value = (short)(Math.Clamp(samples[i], -1f, 1f) * short.MaxValue);
                pcm[2 * i] = (byte)value;
                pcm[2 * i + 1] = (byte)(value >> 8);
            }

            return pcm;
        }
    }
}
