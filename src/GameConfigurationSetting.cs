/*
 * Groups tuning values for the two enemy kinds into serializable classes, so they can be edited in
 * the Unity inspector through GameManager's configuration field; the Header attributes only label
 * fields there. Nothing here checks the values, so relations such as chase start distance versus
 * stop distance hold only if whoever sets them keeps them.
 */
using System;
using UnityEngine;

[Serializable]
public class CommonEnemyConfig
{
    [Header("普通敌人被普通攻击击中之后的硬直时间")]
    public float RestoreFromStiffTimeByNoramlAttack;

    [Header("普通敌人 的移动速度")]
    public float CommonEnemyMoveSpeed;

    [Header("普通敌人 开始追击玩家的距离")]
    public float CommonEnemyChaseStartRange;

    [Header("普通敌人 结束追击玩家的距离")]
    public float CommonEnemyStopChaseRange;

    [Header("普通敌人 会攻击玩家的距离")]
    public float CommonEnemyAttackRange;

    [Header("普通敌人的攻击间隔，即发动一次攻击后这么长时间内不会再有其他操作")]
    public float CommonAttackCD;

    [Header("普通敌人 附身时，每秒造成的伤害")]
    public float CommonOccupyingDamagePerSecond;
}

[Serializable]
public class LongDistanceEnemyConfig
{
    [Header("远程敌人 开始攻击玩家的距离")]
    public float LongDistanceEnemyAttackRange;


    [Header("远程敌人的攻击间隔，即发动一次攻击后这么长时间内不会再有其他操作")]
    public float LongDistanceAttackCD;


    [Header("远程敌人 开始追击的距离")]
    public float LongDistanceEnemyChaseRange;


    [Header("远程敌人 射出物体的飞行速度")]
    public float LongDistanceEnemyFlySpeed;


    [Header("远程敌人 被击中后的硬直时间")]
    public float RestoreFromStiffTimeByNoramlAttack;


    [Header("远程敌人也会追玩家，但是速度很慢")]
    public float LongDistanceChaseSpeed;


    [Header("远程敌人打玩家的伤害")]
    public float LoadDisntaceDamage;
}

/// <summary>
/// Nests both enemy groups so they show as one object in the inspector.
/// </summary>
[Serializable]
public class GameConfigurationSetting
{
    [SerializeField]
    public CommonEnemyConfig CommonEnemyConfiguation;

    [SerializeField]
    public LongDistanceEnemyConfig LongDistanceEnemyConfiguation;
}
