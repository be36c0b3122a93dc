/*
 * Parses one tenor segment of a compact swap points push, together with the header segment that
 * all tenors share. The caller passes the header text and the segment text separately. The
 * constructor splits both on commas and takes the request id and pair from the header, and the
 * tenor and the bid and offer points from the segment.
 */
using System;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Swap points of one tenor of a currency pair, from a compact MDSF push
    /// "[reqID,timestamp,ccyPair[tenor,bidPoints,offerPoints][tenor,bidPoints,offerPoints]]":
    /// the header segment is shared by every tenor segment.
    /// </summary>
    public class SwapPointsUpdateData
    {
        private static readonly char[] FIELD_SEPARATOR = new char[] { ',' };

        public SwapPointsUpdateData(string HeaderText, string PointsText)
        {
            string[] header = HeaderText.Split(FIELD_SEPARATOR);
            // Trailing ']' characters are removed first. For example, header "r1,123,EURUSD" with
            // points "1M,12.5,13.1]" gives Tenor 1M, BidPoints 12.5 and OfferPoints 13.1; the
            // second header field is not kept.
            string[] points = PointsText.TrimEnd(']').Split(FIELD_SEPARATOR);
            // Extra fields beyond three are ignored, but fewer than three in either part throws
            // FormatException.
            if (header.Length < 3 || points.Length < 3)
                throw new FormatException("Swap points message needs 3 header and 3 points fields: " + HeaderText + "[" + PointsText);

            this.RequestId = header[0];
            this.CcyPairName = header[2];
            this.Tenor = points[0];
            this.BidPoints = Converter.ConvertToDecimal(points[1]);
            this.OfferPoints = Converter.ConvertToDecimal(points[2]);
        }

        protected SwapPointsUpdateData(SwapPointsUpdateData Other)
        {
            this.RequestId = Other.RequestId;
            this.CcyPairName = Other.CcyPairName;
            this.Tenor = Other.Tenor;
            this.BidPoints = Other.BidPoints;
            this.OfferPoints = Other.OfferPoints;
        }

        public string RequestId { get; private set; }
        public string CcyPairName { get; private set; }
        public string Tenor { get; private set; }
        public decimal BidPoints { get; private set; }
        public decimal OfferPoints { get; private set; }
    }
}
