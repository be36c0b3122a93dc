/*
 * Reports a position subscription outcome together with the request that produced it.
 */
namespace BrameVan.Portable.GridAPI
{
	public class PositionSubscriptionResponseEventArgs
	{
		#region Constructors
		/// <summary>
		/// All four values are stored as given and replace the empty-string defaults, so the ack id
		/// and error code can still end up null.
		/// </summary>
		public PositionSubscriptionResponseEventArgs(PositionSubscriptionRequest RequestDataObj, bool IsSuccessful, string AckIdText, string ErrorCodeText)
		{
			this.requestData = RequestDataObj;
			this.isSuccessful = IsSuccessful;
			this.ackId = AckIdText;
			this.errorCode = ErrorCodeText;
			
		} 
		#endregion
		#region Private Variables

		private PositionSubscriptionRequest requestData;
		private bool isSuccessful;
		private string ackId = string.Empty;
		private string errorCode = string.Empty;

		#endregion

		#region Public Properties

		public PositionSubscriptionRequest RequestData { get { return this.requestData; } }
		public bool RequestSuccessful { get { return this.isSuccessful; } }
		public string AckId { get { return this.ackId; } }
		public string ErrorCode { get { return this.errorCode; } }
 
		#endregion
	}
}
