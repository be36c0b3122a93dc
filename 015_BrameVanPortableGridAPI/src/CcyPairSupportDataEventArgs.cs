using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
  /// <summary>
  /// ccypair support data event delegate
  /// </summary>
  /// <param name="sender">object</param>
  /// <param name="e">CcyPairSupportDataEventArgs</param>
  public delegate void CcyPairSupportDataEventHandler(object sender, Dictionary<string, CcyPairRefData> e);
}
