/*
 * Keeps the three tutorial volumes across scene loads and turns them into SmallAttack and
 * StrongAttack values. When IsDone is set, the next Update averages the array and sets SmallAttack
 * to 0.7 times and StrongAttack to 1.2 times that average. Only the first instance survives, and
 * later copies destroy their own GameObject in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class PlayerAverageVolume : MonoBehaviour
{
    private static PlayerAverageVolume selfInstance;

    [NonSerialized]
    public float FinalAverageVolume;
    [NonSerialized]
    public float SmallAttack;
    [NonSerialized]
    public float StrongAttack;

    public float[] _finalVolumeArray = new float[3];
    [NonSerialized]
    public bool IsDone;

    private void Awake()
    {
        if (selfInstance == null)
        {
            selfInstance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (IsDone)
        {
            FinalAverageVolume = GainAverageVolume();
            SmallAttack = FinalAverageVolume * 0.7f;
            StrongAttack = FinalAverageVolume * 1.2f;
        }
    }


    private float GainAverageVolume()
    {
        float finalVolume = 0;
        for (int i = 0; i < 3; i++)
        {
            finalVolume += _finalVolumeArray[i];
        }

        finalVolume /= 3;
        Debug.Log("最终平均音量为" + finalVolume);
        // Clearing IsDone makes the averaging run once per request. For example, volumes 3, 6 and
        // 9 give an average of 6, which yields 4.2 and 7.2.
        IsDone = false;
        return finalVolume;
    }
}
