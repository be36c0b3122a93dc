namespace BrameVan.Portable.GridAPI
{
  /// <summary>
  /// States a manual RFQ request can be in.
  /// </summary>
  public enum MRFQRequestStates
  {
    NEW, PENDING, VERIFIED_BUY, VERIFIED_SELL, CANCELLED, OFF, EXPIRED, QUOTED, REJECTED,
    // Names the dealer screens use. NEW: arrived, taken by no dealer (PendingClient: still to be
    // opened for quote edit). PENDING: a dealer has it open and is pricing it (Quoting), waiting
    // for a price (Submitted). QUOTED: the dealer's price is out (BeingPriced). OFF: the dealer
    // declined it (Lost). CANCELLED: the customer withdrew it.
    New = NEW, PendingClient = NEW, Quoting = PENDING, Submitted = PENDING, Quoted = QUOTED, BeingPriced = QUOTED,
    Expired = EXPIRED, Rejected = REJECTED, Withdrawn = CANCELLED, Lost = OFF, Verified = VERIFIED_BUY
  }
}
