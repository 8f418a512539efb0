/*
 * Serializable per-stage record describing the enemy, its coin and relic rewards, its assets, the
 * background and music, and a time limit.
 */
using UnityEngine;
using System.Numerics;

[System.Serializable]

public class StageData
{
    public int stage;
    public string enemyType;
    /// <summary>
    /// BigInteger lets enemy HP grow past the range of a long.
    /// </summary>
    public BigInteger enemyHp;
    public int enemyCoin;
    public int enemyRelic;
    public string enemyPrefab;
    public string enemySprite;
    public string enemyEffectPrefab;
    public int enemyAssetGroupId;
    public string bgSprite;
    public string groundSprite;
    public string bgm;
    public string stageEffectPrefab;
    public bool isMetal;
    public int limitSec;
    public string bossName;
    public int prestageRelic;
    public int dropTableId;
    public BigInteger moneyPerCoin;
}
