/*
 * Holds the app-wide tuning values that arrive as one protobuf message, and exposes them through a
 * model class. AppConstantsMessage carries the values: item ids, energy timing, the score table,
 * close-to-win thresholds, notification and Facebook dialog settings, and tile prefab names. Its
 * nested messages group related settings. AppConstants wraps that message as the Data supplied by
 * its GameContextModel base, and each accessor reads straight through to it with no caching.
 * Dictionaries and lists are therefore returned by reference, so callers share the message's own
 * collections. On Start the model also registers itself as EnergyManager's data source. Callers
 * can use IsAvailable to check that the model and its data exist before reading.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Energy;
using Belsavel.Core.Protobuf;
using ProtoBuf;
using UnityEngine;

namespace Belsavel.Game
{

/// <summary>
/// The ProtoMember numbers are the wire identity of each field, so renumbering or reusing one
/// breaks reading data serialized with the old numbers; names can change freely.
/// </summary>
[Serializable]
[ProtoContract]
public class AppConstantsMessage : ProtobufMessage, Belsavel.Core.AppConstants.ISharedConstants
{
    [ProtoMember(1)]
    public Belsavel.Core.AppConstants.SharedConstantsMessage sharedConstants;

    /// <summary>
    /// Satisfies ISharedConstants by returning the message's own shared-constants field rather than
    /// a copy.
    /// </summary>
    public Belsavel.Core.AppConstants.SharedConstantsMessage SharedConstants
    {
        get { return sharedConstants; }
    }

    [ProtoMember(2)]
    public int leaderboardCacheTime;
    [ProtoMember(3)]
    public TileToPrefabMapMessage tilePrefabs;
    [ProtoMember(4)]
    public int energyRefillItemId;
    [ProtoMember(5)]
    public int energyRecoveryTime;
    [ProtoMember(6)]
    public int energyIncrement;
    [ProtoMember(7)]
    public IntToIntDictionaryMessage scores;
    [ProtoMember(8)]
    public bool autoLoginSocialPlatform;
    [ProtoMember(9)]
    public StringToStringDictionaryMessage qualityTieredAssets;
    [ProtoMember(11)]
    public LocalNotificationConstantsMessage localNotificationConstants;
    [ProtoMember(12)]
    public List<LocalNotificationMessage> localNotifications;
    [ProtoMember(13)]
    public int facebookInitialLoginBonusFavor;
    [ProtoMember(14)]
    public int giftItemId;
    [ProtoMember(15)]
    public FacebookDialogConstantsMessage facebookDialogConstants;
    [ProtoMember(16)]
    public int extraMovesItemId;
    [ProtoMember(17)]
    public int boostSlotsMaxCount;
    [ProtoMember(18)]
    public int maxGiftsAcceptedPerDay;
    [ProtoMember(19)]
    public int newsRefreshInterval;
    [ProtoMember(20)]
    public int groupDataRefreshInterval;
    [ProtoMember(21)]
    public IntToStringDictionaryMessage bigText;
    [ProtoMember(22)]
    public bool disableFBInvites;
    [ProtoMember(23)]
    public string saleProductId;
    [ProtoMember(24)]
    public int saleDialogCooldown;
    [ProtoMember(25)]
    public int minPackageDownloadLevel;
    [ProtoMember(26)]
    public List<string> loadingScreenImages;
    [ProtoMember(27)]
    public bool disableUpsellFBIncentivization;
    [ProtoMember(28)]
    public int minLevelForQuests;
    [ProtoMember(29)]
    public int minLevelForReplayKit;
    [ProtoMember(30)]
    public int fireworkPadRocketsCount;
    [ProtoMember(31)]
    public List<int> preAuthDialogTriggerLevels;
    /// <summary>
    /// These four close-to-win tables are int-keyed and read through the CloseToWin accessors
    /// below; this class attaches no meaning to the keys or values.
    /// </summary>
    [ProtoMember(32)]
    public IntToFloatDictionaryMessage closeToWinRelativePercentRemaining;
    [ProtoMember(33)]
    public IntToIntDictionaryMessage closeToWinRelativeTypeRemaining;
    [ProtoMember(34)]
    public IntToIntDictionaryMessage closeToWinAbsoluteTotalRemaining;
    [ProtoMember(35)]
    public IntToIntDictionaryMessage closeToWinAbsoluteOriginalAmount;
    [ProtoMember(36)]
    public int infiniteEnergyItemId;
}

/// <summary>
/// Maps tile ids to prefab names for each kind of tile; the firework and type-destroyer tiles hold
/// a single name each instead of an id map.
/// </summary>
[Serializable]
[ProtoContract]
public class TileToPrefabMapMessage : ProtobufMessage
{
    [ProtoMember(1)]
    public IntToStringDictionaryMessage normalTiles;
    [ProtoMember(2)]
    public IntToStringDictionaryMessage rowBlasterTiles;
    [ProtoMember(3)]
    public IntToStringDictionaryMessage columnBlasterTiles;
    [ProtoMember(4)]
    public IntToStringDictionaryMessage crossBlasterTiles;
    [ProtoMember(5)]
    public string fireworkTile;
    [ProtoMember(6)]
    public string typeDestroyerTile;
    [ProtoMember(7)]
    public IntToStringDictionaryMessage propertyTiles;
    [ProtoMember(8)]
    public IntToStringDictionaryMessage dropIngredientTiles;
}

[Serializable]
[ProtoContract]
public class LocalNotificationConstantsMessage : ProtobufMessage
{
    /// <summary>
    /// The model exposes this pair unchanged; any interpretation of the window belongs to the
    /// notification code.
    /// </summary>
    [ProtoMember(1)]
    public int sendingWindowStartTime;
    [ProtoMember(2)]
    public int sendingWindowEndTime;
}

[Serializable]
[ProtoContract]
public class FacebookDialogConstantsMessage : ProtobufMessage
{
    [ProtoMember(1)]
    public int incentivizationThreshold;
    [ProtoMember(2)]
    public int connectDialogInterval;
    [ProtoMember(3)]
    public int appStartPopupInterval;
    [ProtoMember(4)]
    public int appStartPopupTime;
    [ProtoMember(5)]
    public int appStartInboxInterval;
    [ProtoMember(6)]
    public int appStartInboxMinMessages;
    [ProtoMember(7)]
    public int maxInboxMessages;
}

/// <summary>
/// Read-only facade over AppConstantsMessage; each getter dereferences its nested message directly,
/// so a collection field absent from the received message makes its accessor throw.
/// </summary>
public class AppConstants : GameContextModel<AppConstantsMessage, AppConstants>,
                            IEnergyDataSource
{
    public TileToPrefabMapMessage TilePrefabs
    {
        get { return Data.tilePrefabs; }
    }

    /// <summary>
    /// Indexing this dictionary throws for a missing score type; ScoreForScoreType below is the
    /// lenient lookup.
    /// </summary>
    public Dictionary<int, int> Scores
    {
        get { return Data.scores.data; }
    }

    /// <summary>
    /// Hands this instance to the energy system as IEnergyDataSource, so energy recovery timing and
    /// increments come from EnergyRecoveryTime and EnergyIncrement.
    /// </summary>
    void Start()
    {
        Singleton<EnergyManager>.Instance.dataSource = this;
    }

    public int EnergyRecoveryTime()
    {
        return Data.energyRecoveryTime;
    }

    public int EnergyIncrement()
    {
        return Data.energyIncrement;
    }

    /// <summary>
    /// Uses the enum's integer value as the key, e.g. a score type whose value is 3 reads key 3; a
    /// missing key yields the default of 0 instead of throwing.
    /// </summary>
    public int ScoreForScoreType(ScoreCalculator.ScoreType scoreType)
    {
        return Data.scores.data.GetValueOrDefault((int) scoreType);
    }

    public bool AutoLoginSocialPlatform()
    {
        return Data.autoLoginSocialPlatform;
    }

    public Dictionary<string, string> QualityTieredAssets
    {
        get { return Data.qualityTieredAssets.data; }
    }
    
    public int EnergyRefillItemId
    {
        get { return Data.energyRefillItemId; }
    }

    public int ExtraMovesItemId
    {
        get { return Data.extraMovesItemId; }
    }

    public int InfiniteEnergyItemId
    {
        get { return Data.infiniteEnergyItemId; }
    }

    public int BoostSlotsMaxCount
    {
        get { return Data.boostSlotsMaxCount; }
    }
    
    public LocalNotificationConstantsMessage LocalNotificationConstants
    {
        get { return Data.localNotificationConstants; }
    }

    public List<LocalNotificationMessage> LocalNotifications
    {
        get { return Data.localNotifications; }
    }

    public FacebookDialogConstantsMessage FacebookDialogConstants
    {
        get { return Data.facebookDialogConstants; }
    }

    public int FacebookInitialLoginBonusFavor()
    {
        return Data.facebookInitialLoginBonusFavor;
    }

    public int GiftItemId()
    {
        return Data.giftItemId;
    }

    public int MaxGiftsAcceptedPerDay
    {
        get { return Data.maxGiftsAcceptedPerDay; }
    }

    public int NewsRefreshInterval
    {
        get { return Data.newsRefreshInterval; }
    }

    public int GroupDataRefreshInterval
    {
        get { return Data.groupDataRefreshInterval; }
    }
    
    public Dictionary<int, string> BigText
    {
        get { return Data.bigText.data; }
    }

    public bool DisableFBInvites
    {
        get { return Data.disableFBInvites; }
    }

    public string SaleProductId
    {
        get { return Data.saleProductId; }
    }

    public int SaleDialogCooldown
    {
        get { return Data.saleDialogCooldown; }
    }

    public int MinPackageDownloadLevel
    {
        get { return Data.minPackageDownloadLevel; }
    }

    public List<string> LoadingScreenImages
    {
        get { return Data.loadingScreenImages; }
    }
    
    public bool DisableUpsellFBIncentivization
    {
        get { return Data.disableUpsellFBIncentivization; }
    }

    public int MinLevelForQuests
    {
        get { return Data.minLevelForQuests; }
    }

    public int MinLevelForReplayKit
    {
        get { return Data.minLevelForReplayKit; }
    }

    public int FireworkPadRocketsCount
    {
        get { return Data.fireworkPadRocketsCount; }
    }

    public List<int> PreauthTriggerLevels
    {
        get { return Data.preAuthDialogTriggerLevels; }
    }

    public Dictionary<int, float> CloseToWinRelativePercentRemaining
    {
        get { return Data.closeToWinRelativePercentRemaining.data; }
    }

    public Dictionary<int, int> CloseToWinRelativeTypeRemaining
    {
        get { return Data.closeToWinRelativeTypeRemaining.data; }
    }

    public Dictionary<int, int> CloseToWinAbsoluteTotalRemaining
    {
        get { return Data.closeToWinAbsoluteTotalRemaining.data; }
    }

    public Dictionary<int, int> CloseToWinAbsoluteOriginalAmount
    {
        get { return Data.closeToWinAbsoluteOriginalAmount.data; }
    }
    
    /// <summary>
    /// True only when the singleton exists and holds data; the &amp;&amp; short-circuit keeps
    /// Instance from being read when nothing is instantiated.
    /// </summary>
    public static bool IsAvailable()
    {
        return Singleton<AppConstants>.IsInstantiated() && Singleton<AppConstants>.Instance.HasData();
    }
}
}
