/*
 * Reports a swap points subscription outcome alongside its original request.
 */
namespace BrameVan.Portable.GridAPI
{
	public class SwapPointsSubscriptionResponseEventArgs
	{
		#region Constructors
		/// <summary>
		/// A null response leaves the success flag false. The HTTP error flag is stored
		/// independently, so both flags can be false together.
		/// </summary>
		public SwapPointsSubscriptionResponseEventArgs(SwapPointsSubscriptionRequest RequestDataObj, BaseResponse ResponseDataObj, bool HttpError)
		{
			this.requestData = RequestDataObj;
			if (ResponseDataObj != null)
			{
				this.isSuccessful = ResponseDataObj.IsSuccessful;
			}
			
			this.isHttpError = HttpError;

		} 
		#endregion

		#region Private Variables
		private SwapPointsSubscriptionRequest requestData;
		private bool isSuccessful;
		private bool isHttpError;

		#endregion

		#region Public Properties
		public SwapPointsSubscriptionRequest RequestData { get { return this.requestData; } }
		public bool IsSuccessful { get { return this.isSuccessful; } }
		public bool IsHttpError { get { return this.isHttpError; } }


		#endregion
	}
}
