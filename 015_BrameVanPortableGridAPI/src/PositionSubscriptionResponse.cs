/*
 * Extends the base response with the acknowledgement id read from the positionRequestId key of the
 * JSON reply.
 */
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
	internal class PositionSubscriptionResponse : BaseResponse
	{
		#region Private variables
		private string ackId = string.Empty;

		private const string ACK_ID_KEY = "positionRequestId";

		#endregion

		#region Constructors
		public PositionSubscriptionResponse()
			: base()
		{ }

		/// <summary>
		/// Any exception while reading the id, such as a null JSON object, is swallowed and leaves
		/// the empty default. A missing key instead sets the id to null.
		/// </summary>
		public PositionSubscriptionResponse(string Status, string ErrorCode, JObject JSONResponse)
			: base(Status, ErrorCode, JSONResponse)
		{
			try
			{
				this.ackId = (string)JSONResponse[ACK_ID_KEY];
			}
			catch
			{ }
		} 
		#endregion

		#region Public Properties

		public string AckId { get { return this.ackId; } }
		 
		#endregion
	}
}
