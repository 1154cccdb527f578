/*
 * Turns the promotion-ads section of the game context into ready-made objects for a news icon, a
 * pop-up dialog and a menu. PromotionAds listens for game-context updates. When its own property
 * is among the updated keys, it rebuilds each part from Data: the icon and the dialog from one ad
 * each, and the menu from its whole message. The protobuf message classes carry the raw fields.
 * The logic classes copy those fields into read-only properties, turning null strings into empty
 * ones for menu items and deriving landscape and portrait image URLs for dialogs from a single
 * URL.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Android;
using Belsavel.Core.Ios;
using Belsavel.Core.GameContext;
using Belsavel.Core.Protobuf;
using Belsavel.PerformanceTracking;
using UnityEngine;

namespace Belsavel.Ads {

	/// <summary>
	/// The dialog and menu stay null until a context update supplies their data, and the icon can
	/// also come from the serialized field. The Has* properties report which of them are present.
	/// </summary>
	public class PromotionAds : GameContextModel<PromotionAdsMessage, PromotionAds> {
		[SerializeField]
		private PromotionAdIcon _icon;

		private PromotionAdDialog _dialog;
		private PromotionAdMenu _menu;

		public PromotionAdIcon Icon { get { return _icon; } }
		public PromotionAdDialog Dialog { get { return _dialog; } }
		public PromotionAdMenu Menu { get { return _menu; } }

		public bool HasDialog { get { return _dialog != null; } }
		public bool HasIcon { get { return _icon != null; } }
		public bool HasMenu { get { return _menu != null; } }

		private void Awake() {
			// Subscribing in Awake and unsubscribing in OnDestroy keeps the static event from
			// calling into a destroyed component.
			GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
		}

		protected override void OnDestroy() {
			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
			base.OnDestroy();
		}

		/// <summary>
		/// Runs for every context update but ignores updates whose keys do not include this model's
		/// property name. A part is rebuilt only when its section is present, and for the icon and
		/// the dialog the ads array must also be non-empty. A part with no data in an update keeps
		/// the object built earlier.
		/// </summary>
		private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys
			) {

			if (!updatedKeys.ContainsKey(propertyName)) {
				return;
			}

			if (Data != null && Data.newsIcon != null && Data.newsIcon.ads.Length > 0) {
				// Only one ad, the one GetFirst returns, becomes the icon, because the constructor
				// takes a single item.
				_icon = new PromotionAdIcon(Data.newsIcon.ads.GetFirst());
			}

			if (Data != null && Data.dialog != null && Data.dialog.ads.Length > 0) {
				_dialog = new PromotionAdDialog(Data.dialog.ads.GetFirst());
			}

			if (Data != null && Data.menu != null) {
				// The menu is built even when its ads array is null or empty, because
				// PromotionAdMenu turns a null array into an empty item list.
				_menu = new PromotionAdMenu(Data.menu);
			}
		}
	}

	#region Messages

	/// <summary>
	/// Fields of one dialog ad. The ProtoMember numbers are the wire tags, so changing or reusing
	/// them breaks reading data that was encoded with the old numbering.
	/// </summary>
	[Serializable]
	[ProtoBuf.ProtoContract]
	public class PromotionAdDialogItemMessage : ProtobufMessage
	{
		[ProtoBuf.ProtoMember(1)]
		public string type;
		[ProtoBuf.ProtoMember(2)]
		public string appleAppId;
		[ProtoBuf.ProtoMember(3)]
		public string androidAppId;
		[ProtoBuf.ProtoMember(4)]
		public bool isScreenTappable;
		[ProtoBuf.ProtoMember(5)]
		public int buttonX;
		[ProtoBuf.ProtoMember(6)]
		public int buttonY;
		[ProtoBuf.ProtoMember(7)]
		public int buttonW;
		[ProtoBuf.ProtoMember(8)]
		public int buttonH;
		[ProtoBuf.ProtoMember(9)]
		public string backgroundImageUrl;
		[ProtoBuf.ProtoMember(10)]
		public float width;
		[ProtoBuf.ProtoMember(11)]
		public float height;
		[ProtoBuf.ProtoMember(12)]
		public string closeButtonImageUrl;
		[ProtoBuf.ProtoMember(13)]
		public int closeX;
		[ProtoBuf.ProtoMember(14)]
		public int closeY;
		[ProtoBuf.ProtoMember(15)]
		public int closeW;
		[ProtoBuf.ProtoMember(16)]
		public int closeH;
		[ProtoBuf.ProtoMember(17)]
		public int closeDelay;
		[ProtoBuf.ProtoMember(18)]
		public string installUrl;
		[ProtoBuf.ProtoMember(19)]
		public string engagementUrl;
		[ProtoBuf.ProtoMember(20)]
		public string appHandler;
		[ProtoBuf.ProtoMember(21)]
		public string iconName;
	}

	[Serializable]
	[ProtoBuf.ProtoContract]
	public class PromotionAdDialogMessage : ProtobufMessage
	{
		/// <summary>
		/// Initialised to an empty array, so ads.Length on a newly constructed message gives zero
		/// rather than throwing.
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public PromotionAdDialogItemMessage[] ads = new PromotionAdDialogItemMessage[] {};
	}

	[ProtoBuf.ProtoContract]
	[SerializeField]
	public class PromotionAdIconItemMessage : ProtobufMessage
	{
		/// <summary>
		/// Initialised to an empty dialog item because PromotionAdIcon builds a PromotionAdDialog
		/// from it and reads its fields.
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public PromotionAdDialogItemMessage dialogAd = new PromotionAdDialogItemMessage();
		[ProtoBuf.ProtoMember(2)]
		public string imageUrl;
	}

	[SerializeField]
	[ProtoBuf.ProtoContract]
	public class PromotionAdIconMessage : ProtobufMessage
	{
		[ProtoBuf.ProtoMember(1)]
		public PromotionAdIconItemMessage[] ads = new PromotionAdIconItemMessage[] {};
	}

	[Serializable]
	[ProtoBuf.ProtoContract]
	public class PromotionAdMenuItemMessage : ProtobufMessage
	{
		[ProtoBuf.ProtoMember(1)]
		public string type;
		[ProtoBuf.ProtoMember(2)]
		public string appleAppId;
		[ProtoBuf.ProtoMember(3)]
		public string androidAppId;
		[ProtoBuf.ProtoMember(4)]
		public string iconImageUrl;
		[ProtoBuf.ProtoMember(5)]
		public string title;
		[ProtoBuf.ProtoMember(6)]
		public string description;
		[ProtoBuf.ProtoMember(7)]
		public string installButtonText;
		[ProtoBuf.ProtoMember(8)]
		public int notificationBubble;
		[ProtoBuf.ProtoMember(9)]
		public string appHandler;
		[ProtoBuf.ProtoMember(10)]
		public string installUrl;
		[ProtoBuf.ProtoMember(11)]
		public string engagementUrl;
		[ProtoBuf.ProtoMember(12)]
		public bool isBackgroundTappable;
		[ProtoBuf.ProtoMember(13)]
		public string playButtonText;
		[ProtoBuf.ProtoMember(14)]
		public bool appInstalledByUser;
	}

	[Serializable]
	[ProtoBuf.ProtoContract]
	public class PromotionAdMenuMessage : ProtobufMessage
	{
		/// <summary>
		/// Unlike the other ads arrays, this one has no initialiser and can be null;
		/// PromotionAdMenu handles that case.
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public PromotionAdMenuItemMessage[] ads;
		[ProtoBuf.ProtoMember(2)]
		public int animationRepeatDelay;
		[ProtoBuf.ProtoMember(3)]
		public float nextFrameInterval;
		[ProtoBuf.ProtoMember(4)]
		public string[] animationFrames;
	}

	[Serializable]
	[ProtoBuf.ProtoContract]
	public class PromotionAdsMessage : ProtobufMessage
	{
		/// <summary>
		/// Each section starts as an empty message, so a newly constructed PromotionAdsMessage has
		/// no null sections.
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public PromotionAdMenuMessage menu = new PromotionAdMenuMessage();
		[ProtoBuf.ProtoMember(2)]
		public PromotionAdDialogMessage dialog = new PromotionAdDialogMessage();
		[ProtoBuf.ProtoMember(3)]
		public PromotionAdIconMessage newsIcon = new PromotionAdIconMessage();
	}

	#endregion

	#region Logic

	public class PromotionAdMenuItem {
		public PromotionAdMenuItem(PromotionAdMenuItemMessage message) {
			LoadFromMessage(message);
		}

		public PromotionAdMenuItem() {
		}

		public AppleAppId AppleAppId { get; private set; }
		public AndroidAppId AndroidAppId { get; private set; }
		public string Title { get; private set; }
		public string Description { get; private set; }
		public string PlayButtonText { get; private set; }
		public string InstallButtonText { get; private set; }
		public string IconImageUrl { get; private set; }
		public string InstallUrl { get; private set; }
		public string AppHandler { get; private set; }
		public bool AppInstalledByUser { get; private set; }

		/// <summary>
		/// Null strings become string.Empty, so these string properties are never null after
		/// loading. The raw app ids are wrapped in the AppleAppId and AndroidAppId types.
		/// </summary>
		public void LoadFromMessage(PromotionAdMenuItemMessage message) {
			AndroidAppId = new AndroidAppId(message.androidAppId);
			AppleAppId = new AppleAppId(message.appleAppId);
			Title = message.title ?? string.Empty;
			Description = message.description ?? string.Empty;
			PlayButtonText = message.playButtonText ?? string.Empty;
			InstallButtonText = message.installButtonText ?? string.Empty;
			IconImageUrl = message.iconImageUrl ?? string.Empty;
			InstallUrl = message.installUrl ?? string.Empty;
			AppInstalledByUser = message.appInstalledByUser;
			AppHandler = message.appHandler ?? string.Empty;
		}
	}

	[Serializable]
	public class PromotionAdDialog {
		public PromotionAdDialog(PromotionAdDialogItemMessage message) {
			LoadFromMessage(message);
		}

		public PromotionAdDialog() {

		}

		public AppleAppId AppleAppId { get; private set; }
		public AndroidAppId AndroidAppId { get; private set; }
		public string InstallUrl { get; private set; }
		public string AppHandler { get; private set; }
		public string BackgroundImageUrlLandscape { get; private set; }
		public string CloseButtonImageUrlLandscape { get; private set; }
		public string BackgroundImageUrlPortrait { get; private set; }
		public string CloseButtonImageUrlPortrait { get; private set; }

		/// <summary>
		/// Unlike PromotionAdMenuItem, this copies strings as they are, so AppHandler and
		/// InstallUrl may be null.
		/// </summary>
		public void LoadFromMessage(PromotionAdDialogItemMessage message) {
			AndroidAppId = new AndroidAppId(message.androidAppId);
			AppleAppId = new AppleAppId(message.appleAppId);
			AppHandler = message.appHandler;
			InstallUrl = message.installUrl;
			LoadImages(message);
		}

		/// <summary>
		/// Fills both orientations from the one background URL and the one close-button URL. Each
		/// URL is used for the orientation the message's size describes, and the other orientation
		/// is derived by swapping the size token. Both URLs must be non-null, since Replace is
		/// called on them.
		/// </summary>
		public void LoadImages(PromotionAdDialogItemMessage message) {
			// Width equal to height counts as portrait. The swapped token is then identical, so
			// both orientations get the same URL.
			if (message.IsLandscape()) {
				BackgroundImageUrlLandscape = message.backgroundImageUrl;
				CloseButtonImageUrlLandscape = message.closeButtonImageUrl;

				BackgroundImageUrlPortrait =
					message.FlipImageUrlOrientation(message.backgroundImageUrl);
				CloseButtonImageUrlPortrait =
					message.FlipImageUrlOrientation(message.closeButtonImageUrl);
			} else {
				BackgroundImageUrlPortrait = message.backgroundImageUrl;
				CloseButtonImageUrlPortrait = message.closeButtonImageUrl;

				BackgroundImageUrlLandscape =
					message.FlipImageUrlOrientation(message.backgroundImageUrl);
				CloseButtonImageUrlLandscape =
					message.FlipImageUrlOrientation(message.closeButtonImageUrl);
			}
		}
	}

  public static class PromotionAdDialogExtensions {
    public static bool IsLandscape(this PromotionAdDialogItemMessage message) {
			return message.width > message.height;
		}

    public static bool IsPortrait(this PromotionAdDialogItemMessage message) {
			return !message.IsLandscape();
		}

		/// <summary>
		/// Example: width 1024 and height 768 give the token "1024x768", so ".../bg_1024x768.png"
		/// becomes ".../bg_768x1024.png". A URL without the token comes back unchanged. The sizes
		/// are floats formatted by string.Format, so fractional sizes produce decimals with
		/// culture-dependent separators.
		/// </summary>
		public static string FlipImageUrlOrientation(this PromotionAdDialogItemMessage message,
			string landscapeUrl) {

			return landscapeUrl.Replace(
				string.Format("{0}x{1}", message.width, message.height),
				string.Format("{0}x{1}", message.height, message.width));
		}
	}


	[Serializable]
	public class PromotionAdIcon {
		public PromotionAdIcon(PromotionAdIconItemMessage message) {
			LoadFromMessage(message);
		}

		public PromotionAdIcon() {
		}

		public string ImageUrl { get; private set; }
		public PromotionAdDialog Dialog { get; private set; }
		/// <summary>
		/// Builds the nested dialog from message.dialogAd, which must be non-null because the
		/// dialog constructor reads its fields.
		/// </summary>
		public void LoadFromMessage (
			PromotionAdIconItemMessage message) {

			ImageUrl = message.imageUrl;
			Dialog = new PromotionAdDialog(message.dialogAd);
		}
	}

	public class PromotionAdMenu {
		public PromotionAdMenu(PromotionAdMenuMessage message) {
			LoadFromMessage(message);
		}

		public PromotionAdMenu() {
		}

		public int AnimationRepeatDelay { get; private set; }
		public float NextFrameInterval { get; private set; }
		public string[] AnimationFrames { get; private set; }
		public PromotionAdMenuItem[] MenuItems { get; private set; }

		/// <summary>
		/// A null animationFrames becomes an empty array, so AnimationFrames and MenuItems are
		/// never null after loading.
		/// </summary>
		public void LoadFromMessage(PromotionAdMenuMessage message) {
			AnimationRepeatDelay = message.animationRepeatDelay;
			NextFrameInterval = message.nextFrameInterval;
			AnimationFrames = message.animationFrames ?? new string[] {};

			LoadMenuItems(message);
		}

		/// <summary>
		/// Builds one PromotionAdMenuItem per ad, keeping the message order; a null ads array gives
		/// an empty list instead.
		/// </summary>
		private void LoadMenuItems(PromotionAdMenuMessage message) {
			if (message.ads == null) {
				MenuItems = new PromotionAdMenuItem[] {};
				return;
			}

			MenuItems = new PromotionAdMenuItem[message.ads.Length];

			for (var i = 0; i < message.ads.Length; i++) {
				MenuItems[i] = new PromotionAdMenuItem(message.ads[i]);
			}
		}
	}

	#endregion
}
