/*
 * Per-level loading settings for one minigame. Minigame and MinigameIndex look LevelName up in
 * EnabledGames.Instance on every access.
 */
using System;
using Frantics;
using Frantics.Wrapper;
using UnityEngine;

[Serializable]
public class MinigameConfig
{
    public string LevelName;
    public EGameMode Mode;

    [Tooltip("Load on top of other loaded scenes (used for itermezos and ingame scenes (inminigame auctions)")]
    public bool LoadAdditively;

    [Tooltip("Don't wait for ready when minigame loads")]
    public bool StartWithoutReady;
    //general loading config

    [Tooltip ("Don't wait for ready when on instruction screen")]
    public bool InstructionWithoutReady;

    [Tooltip("Supports auctions between rounds")]
    public bool AuctionsBetweenRounds;

    [Tooltip("If clay transtion cover should be used")]
    public bool UseTransition = true;
    
    public MinigameConfig(string levelName)
    {
        LevelName = levelName;
    }

    public MinigameConfig()
    {
    }

    public bool IsTutorial { get { return Mode == EGameMode.TUTORIAL; } }

    public MiniGame Minigame { get { return EnabledGames.Instance.GetGameByLevelName(LevelName); } }
    /// <summary>
    /// An unknown LevelName logs an error and yields 255.
    /// </summary>
    public byte MinigameIndex {  get { return EnabledGames.Instance.GetMinigameIndex(LevelName); } }
}
