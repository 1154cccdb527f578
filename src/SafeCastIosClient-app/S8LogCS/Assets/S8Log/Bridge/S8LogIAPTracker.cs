/*
 * Turns IAP tracking events into the ordered string list that the base tracker sends through its
 * category. Channel and ChannelContext are kept on the tracker: each event that carries them
 * overwrites the stored values, and events that lack them reuse the last ones. Null strings become
 * empty strings, numbers become their decimal text, and the currency balance is read from UserInfo
 * at the moment the event is built.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Belsavel.Core;

namespace Belsavel.S8Log {
  public class S8LogIAPTracker : S8LogTracker {
    private const string IAP_TRACKER_META_INFO = "S8IAPTrackerMetaInfo";
    private const string IAP_CHANNEL_KEY = "LastChannel";
    private const string IAP_CHANNEL_CONTEXT_KEY = "LastChannelContext";

    public S8LogIAPTracker() {
    }

    public string Channel { set; get; }
    public string ChannelContext { set; get; }

    public override Type TrackDataClass {
      get {
        return typeof(S8LogIAPTrackData);
      }
    }

    /// <summary>
    /// Sixteen keys, each naming the value at the same position in the list that
    /// ConstructArrayWithTrackData builds. A new field has to go in at the same index in both
    /// places.
    /// </summary>
    public override List<string> SchemaKeyArray {
      get {
        var keyArray = new List<string>();
        keyArray.Add("Channel");
        keyArray.Add("ChannelContext");
        keyArray.Add("ViewName");
        keyArray.Add("Action");
        keyArray.Add("Status");
        keyArray.Add("ViewDetail");
        keyArray.Add("PackagesSurfaced");
        keyArray.Add("ItemId");
        keyArray.Add("PackageName");
        keyArray.Add("CurrencyCost");
        keyArray.Add("CurrencyBalance");
        keyArray.Add("CurrencyType");
        keyArray.Add("ErrorInfo");
        keyArray.Add("IsFunnelStart");
        keyArray.Add("TargetItemId");
        keyArray.Add("Revenue");
        return keyArray;
      }
    }

    public override bool UseExtendedTrackId {
      get {
        return true;
      }
    }

    public override List<string> ConstructArrayWithTrackData(S8LogTrackData trackingData) {
      // The cast throws InvalidCastException for any other track data type.
      var trackData = (S8LogIAPTrackData)trackingData;
      if (trackData.Channel != null) {
        Channel = trackData.Channel;
      }
      if (trackData.ChannelContext != null) {
        ChannelContext = trackData.ChannelContext;
      }
      var isFunnelStart = trackData.IsFunnelStart ? "1" : "0";
      // format packages surfaced as %@,%@,%@ if the array is not empty
      string packagesSurfaced = null;
      if (trackData.PackagesSurfaced != null) {
        // Joins the packages with commas and no spaces, so ["a","b"] becomes "a,b". An empty list
        // gives an empty string.
        packagesSurfaced = string.Join(",", trackData.PackagesSurfaced.ToArray());
      }

      var channelName = Channel;
      if (channelName == null) {
        channelName = string.Empty;
        // The event is still sent when no channel has been set, with an empty channel field.
        Debug.Log("Channel was not set. A funnel is missing!");
      }
      // The CurrencyBalance slot always reports the user's favor amount, whatever CurrencyType
      // says. It is an empty string when UserInfo is not available.
      List<string> logs = new List<string>() {
        channelName,
        this.ChannelContext != null ? this.ChannelContext : string.Empty,
        trackData.ViewName != null ? trackData.ViewName : string.Empty,
        trackData.Action != null ? trackData.Action : string.Empty,
        trackData.Status != null ? trackData.Status : string.Empty,
        trackData.ViewDetail != null ? trackData.ViewDetail : string.Empty,
        packagesSurfaced != null ? packagesSurfaced : string.Empty,
        trackData.ItemId.ToString(),
        trackData.PackageName != null ? trackData.PackageName : string.Empty,
        trackData.CurrencyCost.ToString(),
        !UserInfo.IsAvailable() ? string.Empty : UserInfo.Instance.FavorAmount.ToString(),
        trackData.CurrencyType.ToString(),
        trackData.ErrorInfo != null ? trackData.ErrorInfo : string.Empty,
        isFunnelStart,
        trackData.TargetItemId.ToString(),
        trackData.Revenue
      };
      return logs;
    }
  }
}
