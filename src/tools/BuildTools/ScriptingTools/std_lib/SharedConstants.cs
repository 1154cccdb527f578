using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using ProtoBuf;

using Belsavel.Core.Protobuf;
using Belsavel.Core.GameContext;
using Belsavel.Core.ChangeEvents;

using Belsavel;

namespace Belsavel.Core.AppConstants
{
	/// <summary>
	/// Singleton in charge holding the Shared Constants model
	/// </summary>
	public class SharedConstants : GameContextModel<ISharedConstants, SharedConstants>
	{
		/// <summary>
		/// Only ever set to true, and never cleared for this object's lifetime, even if later
		/// context data drops the language.
		/// </summary>
		private bool _isFontsDowngradeRequired;
		/// <summary>
		/// Gets the help URL.
		/// </summary>
		/// <value>The help URL.</value>
		public String HelpUrl {
			// Like most getters here, this dereferences Data.SharedConstants without a check. Read
			// it only after HasData() or IsAvailable() is true.
			get { return Data.SharedConstants.helpUrl; }
		}

		/// <summary>
		/// Gets Default Background Prefab.
		/// </summary>
		public String BackgroundPrefab {
			get { return Data.SharedConstants.backgroundPrefab; }
		}

		/// <summary>
		/// Gets a value indicating whether background activity mode for bugsnag error reports should be disabled.
		/// </summary>
		public bool DisableBugsnag {
			get { return Data.SharedConstants.disableBugsnag; } 
		}

		/// <summary>
		/// Gets the cross promo quest thumbnail image url.
		/// </summary>
		/// <value>The cross promo quest thumbnail image path.</value>
		public string CrossPromoQuestThumbnailImagePath {
			get { return Data.SharedConstants.crossPromoQuestThumbnailImagePath; }
		}

		/// <summary>
		/// The fonts downgrade langauges.
		/// </summary>
		/// <value>The fonts downgrade langauges.</value>
		public List<string> FontsDowngradeLanguages {
			get { return Data.SharedConstants.fontsDowngradeLanguages; }
		}

		/// <summary>
		/// The downgrade fonts if missing characters.
		/// </summary>
		/// <value><c>true</c> if downgrade fonts if missing characters; otherwise, <c>false</c>.</value>
		public bool DowngradeFontsIfMissingCharacters {
			get { return Data.SharedConstants.downgradeFontsIfMissingCharacters; }
		}

		/// <summary>
		/// Gets the performance tracking enabled flag.
		/// </summary>
		/// <returns><c>true</c> if this instance is performance tracking enabled; otherwise, <c>false</c>.</returns>
		public bool IsPerformanceTrackingEnabled {
			get {
				// The only flag here that tolerates missing data. It returns false before the
				// context has loaded.
				return Data != null && Data.SharedConstants != null 
					&& Data.SharedConstants.performanceTrackingEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the storage of the player should be checked before granting  loot.
		/// </summary>
		/// <value><c>true</c> if the storage capacity should be checked; otherwise, <c>false</c>.</value>
		public bool CheckStorageCapacityForLoot {
			get { return Data.SharedConstants.checkStorageCapacityForLoot; }
		}
		#region facebookConstants

		/// <summary>
		/// The refresh rate of the invitable friend list
		/// </summary>
		public int FbInvitableFriendRefreshDelay {
			get {
				return Data.SharedConstants.fbInvitableFriendRefreshDelay;
			}
		}

		/// <summary>
		/// The refresh rate of the list of friends playing the game
		/// </summary>
		public int FbFriendsPlayingGameRefreshDelay{
			get {
				return Data.SharedConstants.fbFriendsPlayingGameRefreshDelay;
			}
		}

		public bool FacebookInitialLoginBonusEnabled {
			get {
				return Data.SharedConstants.facebookInitialLoginBonusEnabled;
			}
		}

		/// <summary>
		/// AppInvite App Link Url
		/// </summary>
		public string FbAppInviteAppLinkUrl {
			get {
				return Data.SharedConstants.fbAppInviteAppLinkUrl;
			}
		}

		/// <summary>
		/// AppInvite Preview Image Url
		/// </summary>
		public string FbAppInvitePreviewImageUrl {
			get {
				return Data.SharedConstants.fbAppInvitePreviewImageUrl;
			}
		}

		#endregion

		#region quest reward icons

		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string QuestRewardIconCash {
			get { 
				return Data.SharedConstants.questRewardIconCash;
			}
		}

		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string QuestRewardIconCash2 {
			get { 
				return Data.SharedConstants.questRewardIconCash2;
			}
		}

		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string QuestRewardIconExp {
			get { 
				return Data.SharedConstants.questRewardIconExp;
			}
		}

		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string QuestRewardIconFavor {
			get { 
				return Data.SharedConstants.questRewardIconFavor;
			}
		}

		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string QuestRewardIconFood {
			get { 
				return Data.SharedConstants.questRewardIconFood;
			}
		}

		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string QuestRewardIconStars {
			get { 
				return Data.SharedConstants.questRewardIconStars;
			}
		}

		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string QuestRewardIconEnergy {
			get { 
				return Data.SharedConstants.questRewardIconEnergy;
			}
		}

		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string QuestRewardIconExpansion {
			get { 
				return Data.SharedConstants.questRewardIconExpansion;
			}
		}
		#endregion
		#region interactive quest reward icons

		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string InteractiveRewardIconCash {
			get { 
				return Data.SharedConstants.interactiveRewardIconCash;
			}
		}
		
		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string InteractiveRewardIconCash2 {
			get { 
				return Data.SharedConstants.interactiveRewardIconCash2;
			}
		}
		
		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string InteractiveRewardIconExp {
			get { 
				return Data.SharedConstants.interactiveRewardIconExp;
			}
		}
		
		/// <summary>
		/// Is a static data ... using as older system uses this.. no point in changing existing code unnecessarily
		/// </summary>
		public string InteractiveRewardIconFavor {
			get { 
				return Data.SharedConstants.interactiveRewardIconFavor;
			}
		}
		#endregion

		public Dictionary<string, string> LocalizationSystemFontMap {
			get {
				// When the map is missing, every call returns a new empty dictionary, so nothing
				// written to that result persists.
				return null == Data.SharedConstants.localizationDeviceFontMap ? new Dictionary<string, string>():
					Data.SharedConstants.localizationDeviceFontMap.data;
			}
		}

		public Dictionary<int, string> BoardPositionFinderMap {
			get {
				// Same null handling as LocalizationSystemFontMap.
				return null == Data.SharedConstants.boardPositionFinderMap ? new Dictionary<int, string>():
					Data.SharedConstants.boardPositionFinderMap.data;
			}
		}

		public string AndroidPublicKey {
			get {
				return Data.SharedConstants.androidPublicKey;
			}
		}

		public string AndroidProjectId {
			get {
				return Data.SharedConstants.androidProjectId;
			}
		}
		
		public Dictionary<int, int> ProratedFertilizeCostParameters {
			get {
				// Same null handling as LocalizationSystemFontMap.
				return null == Data.SharedConstants.proratedFertilizeCostParameters? new Dictionary<int, int>():
					Data.SharedConstants.proratedFertilizeCostParameters.data;
			}
		}

		public bool UseCurvedProratedFertilizeCost {
			get {
				return Data.SharedConstants.useCurvedProratedFertilizeCost;
			}
		}

		public int TimedOutLoginDelay
		{
			get
			{
				return Data.SharedConstants.timedOutLoginDelay;
			}
		}

		public TrackingPreferenceMessage TrackingPreference
		{
			get
			{
				return Data.SharedConstants.trackingPreference;
			}
		}


		public string FbPermissions
		{
			get
			{
				return Data.SharedConstants.fbPermissions;
			}
		}

		public string FbFieldsRequested
		{
			get
			{
				return Data.SharedConstants.fbFieldsRequested;
			}
		}

		public Dictionary<string, string> AudioFileForAction
		{
			// The message side creates an empty container on first read if field 30 was absent.
			get { return Data.SharedConstants.AudioFileForAction; }
		}

		#region test

		/// <summary>
		/// Determines whether the shared constants are available to use.
		/// </summary>
		/// <returns><c>true</c> if the shared constants are available; otherwise, <c>false</c>.</returns>
		public static bool IsAvailable() {
			// Short-circuits, so Instance is read only after IsInstantiated is true.
			return global::Singleton<SharedConstants>.IsInstantiated() && global::Singleton<SharedConstants>.Instance.HasData();
		}

		/// <summary>
		/// Determines whether this instance has data.
		/// </summary>
		/// <returns><c>true</c> if this instance has data; otherwise, <c>false</c>.</returns>
		public override bool HasData()
		{
			// Both levels must be present, because the getters dereference Data.SharedConstants.
			return Data != null && Data.SharedConstants != null;
		}
		#endregion

		#region Unity lifecycle
		// Unity lifecycle. Called once when the object is created in the scene.
		private void Awake()
		{
			// Pairs with the unsubscribe in OnDestroy, so the static event does not keep calling a
			// destroyed model.
			GameContextController.OnGameContextUpdated += HandleGameContextUpdated;
		}

		// Called when destroyed
		protected override void OnDestroy()
		{
			GameContextController.OnGameContextUpdated -= HandleGameContextUpdated;	
		}

		/// <summary>
		/// Handles the game context updated.
		/// </summary>
		/// <param name="gameContextData">Game context data.</param>
		public void HandleGameContextUpdated(Dictionary<string, object> gameContextData)
		{
			// gameContextData is not read. The check uses FontsDowngradeLanguages from this
			// model's own Data.
			CheckIfFontsDowngradeRequired();
		}
		#endregion

		/// <summary>
		/// Gets a value indicating whether is fonts downgrade required.
		/// </summary>
		/// <value><c>true</c> if is fonts downgrade required; otherwise, <c>false</c>.</value>
		public bool IsFontsDowngradeRequired {
			get {
				return _isFontsDowngradeRequired;
			}
		}

		/// <summary>
		/// Checks if is fonts downgrade required.
		/// </summary>
		private void CheckIfFontsDowngradeRequired()
		{
			// LanguageCode must not be null. Contains is a substring test, so a listed "zh"
			// matches "zh-Hant".
			var deviceLanguage = DeviceUtils.Instance.LanguageCode;
			if (global::Singleton<SharedConstants>.IsInstantiated() && FontsDowngradeLanguages != null) {
				foreach (var lang in FontsDowngradeLanguages) {
					if (deviceLanguage.Contains (lang)) {
						_isFontsDowngradeRequired = true;
					}
				}
			}
		}

		public Dictionary<string, string> QualityTieredAssets
		{
			get
			{
				// Same null handling as LocalizationSystemFontMap.
				return null == Data.SharedConstants.qualityTieredAssets ? new Dictionary<string, string>():
					Data.SharedConstants.qualityTieredAssets.data;
			}
		}

		public AssetQuality DeviceTier
		{
			get
			{
				return Data.SharedConstants.deviceTier;
			}
		}

		public int TargetFrameRate
		{
			get
			{
				return Data.SharedConstants.targetFrameRate;
			}
		}
	}
	#region SharedConstantsMessage

	/// <summary>
	/// Master message containing all the client-representatives of the shared data
	/// Each group of contextual data would be arranged in a container. A concrete Shared Constant model can
	/// contain multiple groupings of data, all coming from this message.
	/// </summary>
	[Serializable]
	[ProtoContract]
	public class SharedConstantsMessage : ProtobufMessage {
		#region Data  
		/// <summary>
		/// Field numbers are the wire identity. Renumbering or reusing one breaks decoding of
		/// existing payloads, while member order does not matter (22 sits between 15 and 16).
		/// </summary>
		[ProtoMember(1)]
		public string helpUrl;
		[ProtoMember(2)]
		public string backgroundPrefab;

		[ProtoMember(3)]
		public string questRewardIconCash;
		[ProtoMember(4)]
		public string questRewardIconCash2;
		[ProtoMember(5)]
		public string questRewardIconExp;
		[ProtoMember(6)]
		public string questRewardIconFavor;
		[ProtoMember(7)]
		public string questRewardIconFood;
		[ProtoMember(8)]
		public string questRewardIconStars;
		[ProtoMember(9)]
		public string questRewardIconEnergy;
		[ProtoMember(10)]
		public string questRewardIconExpansion;

		[ProtoMember(11)]
		public bool performanceTrackingEnabled;

		[ProtoMember(12)]
		public string androidPublicKey;

		/// <summary>
		/// Flag to disable background activity mode for Bugsnag error reports.
		/// </summary>
		[ProtoMember(13)]
		public bool disableBugsnag;

		[ProtoMember(14)]
		public string androidProjectId;

		[ProtoMember(15)]
		public bool checkStorageCapacityForLoot;

		/// <summary>
		/// The timed out login delay.
		/// </summary>
		[ProtoMember(22)]
		public int timedOutLoginDelay;

		[ProtoMember(16)]
		public string interactiveRewardIconCash;
		[ProtoMember(17)]
		public string interactiveRewardIconCash2;
		[ProtoMember(18)]
		public string interactiveRewardIconExp;
		[ProtoMember(19)]
		public string interactiveRewardIconFavor;

		[ProtoMember(20)]
		public IntToIntDictionaryMessage proratedFertilizeCostParameters;

		[ProtoMember(21)]
		public bool useCurvedProratedFertilizeCost;

		[ProtoMember(23)]
		public TrackingPreferenceMessage trackingPreference;
		[ProtoMember(24)]
		public string crossPromoQuestThumbnailImagePath;
		[ProtoMember(25)]
		public List<string> fontsDowngradeLanguages;
		[ProtoMember(26)]
		public bool downgradeFontsIfMissingCharacters;

		[ProtoMember(27)]
		public StringToStringDictionaryMessage qualityTieredAssets;

		[ProtoMember(28)]
		public AssetQuality deviceTier;

		[ProtoMember(29)]
		public int targetFrameRate;

		/// <summary>
		/// The field is private, but ProtoMember still serializes it. Name keeps the schema name
		/// for field 30.
		/// </summary>
		[ProtoMember(30, Name="audioFileForAction")]
		StringToStringDictionaryMessage _audioFileForAction;

		/// <summary>
		/// Gets action name to audio file name mapping  
		/// </summary>
		public Dictionary<string, string> AudioFileForAction
		{
			get
			{
				// Created lazily, so readers get a container even when the payload left field 30
				// out. After this the field is no longer null when serialized.
				if(_audioFileForAction == null)
				{
					_audioFileForAction = new StringToStringDictionaryMessage();
				}
				return _audioFileForAction.data;
			}
		}
		#endregion

		#region Facebook Data
		/// <summary>
		/// Numbers are grouped by area: 100s Facebook, 200s board, 300s localization.
		/// </summary>
		[ProtoMember(100)]
		[S8ServerDefaultValue(43200)]
		public int fbInvitableFriendRefreshDelay;

		[ProtoMember(101)]
		public bool facebookInitialLoginBonusEnabled;
		[ProtoMember(102)]
		public string fbPermissions;
		[ProtoMember(103)]
		public string fbFieldsRequested;
		[ProtoMember(104)]
		public int fbFriendsPlayingGameRefreshDelay;
		[ProtoMember(105)]
		public string fbAppInviteAppLinkUrl;
		[ProtoMember(106)]
		public string fbAppInvitePreviewImageUrl;

		#endregion
		#region Board Data
		[ProtoMember(200)]
		public IntToStringDictionaryMessage boardPositionFinderMap;
		#endregion
		#region Localization Data
		[ProtoMember(300)]
		public StringToStringDictionaryMessage localizationDeviceFontMap;
		#endregion
	}
	#endregion
}
