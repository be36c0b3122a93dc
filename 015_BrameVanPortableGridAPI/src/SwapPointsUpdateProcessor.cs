/*
 * Parses a bracketed swap-points message into a list of SwapPointsUpdateData, pairing one shared
 * header segment with each following entry. After leading '[' and trailing ']' are trimmed, the
 * text is split on '['. Segment 0 is the header, and every later segment becomes one entry built
 * with that header.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Parser for incoming swap point messages
    /// </summary>
    internal class SwapPointsUpdateProcessor
    {
        public static List<SwapPointsUpdateData> Parse(string SwapPointsUpdateResponseText)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.HIGH,"Swap points updates received|" + SwapPointsUpdateResponseText);

            List<SwapPointsUpdateData> swapPointsUpdateDataList = new List<SwapPointsUpdateData>();

            try
            {
                SwapPointsUpdateResponseText = SwapPointsUpdateResponseText.TrimStart(delimiter);
                SwapPointsUpdateResponseText = SwapPointsUpdateResponseText.TrimEnd(trailingChar);
                string[] swapPointsUpdateDataTextList = SwapPointsUpdateResponseText.Split(delimiter);

                // A header with no entries yields an empty list. Example: "[h[a[b]" trims to
                // "h[a[b", splits into h, a and b, and produces two entries, (h, a) and (h, b).
                if (swapPointsUpdateDataTextList.Length > 1) //check for no points
                {
                    for (int i = 1; i < swapPointsUpdateDataTextList.Length; i++)
                    {
                        SwapPointsUpdateData swapPointsUpdateData = new SwapPointsUpdateData(swapPointsUpdateDataTextList[0], swapPointsUpdateDataTextList[i]);
                        swapPointsUpdateDataList.Add(swapPointsUpdateData);
                    }
                }
            }
            catch (Exception e)
            {
                // On failure, the entries built before the bad one are still returned.
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at SwapPointsUpdateProcessor.Parse.", e);
            }
            return swapPointsUpdateDataList;
        }

        #region privates

        static char[] delimiter = new char[] { '[' };
        static char[] trailingChar = new char[] { ']' };
        #endregion privates
    }
}
