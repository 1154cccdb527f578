/*
 * Property bag for one in-app purchase tracking event, which the IAP tracker turns into an ordered
 * list of strings. The constructor sets CurrencyType to FAVORPOINTS, so an event that never sets
 * it reports FAVORPOINTS.
 */
using System;
using System.Collections.Generic;

using Belsavel.Currency;

namespace Belsavel.S8Log {
  public class S8LogIAPTrackData : S8LogTrackData {
    public S8LogIAPTrackData() {
      CurrencyType = CurrencyManager.CurrencyType.FAVORPOINTS;
    }

    public string Channel { set; get; }

    public string ChannelContext { set; get; }

    public string ViewName { set; get; }

    public string Action { set; get; }

    public string Status { set; get; }

    public string ViewDetail { set; get; }

    public List<string> PackagesSurfaced { set; get; }

    public int ItemId { set; get; }

    public string PackageName { set; get; }

    public CurrencyManager.CurrencyType CurrencyType { get; set; }

    public int CurrencyCost { set; get; }

    public string ErrorInfo { set; get; }

    public bool IsFunnelStart { get; set; }

    public int TargetItemId { get; set; }

    public string Revenue { set; get; }
  }
}
