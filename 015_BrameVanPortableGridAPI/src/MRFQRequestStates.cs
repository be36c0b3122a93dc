namespace BrameVan.Portable.GridAPI
{
  /// <summary>
  /// States a manual RFQ request can be in.
  /// </summary>
  public enum MRFQRequestStates
  {
    NEW, PENDING, VERIFIED_BUY, VERIFIED_SELL, CANCELLED, OFF, EXPIRED, QUOTED, REJECTED, BeingPriced, Quoting, Submitted, Lost, Verified, New = NEW, Expired = EXPIRED, Quoted = QUOTED, Rejected = REJECTED, Withdrawn = CANCELLED
  }
}
