/*
 * Holds the outcome of a file download: a success flag, an error code, whether the local cached
 * copy is current, and the downloaded bytes.
 */
namespace BrameVan.Portable.GridAPI
{
	public class FileDownloadData
	{
		#region Private Variables
		private bool requestSuccessful;
		private string errorCode;
		private bool useLocalCache;
		private byte[] fileData;
		#endregion

		#region Constructors

		/// <summary>
		/// Stores all four values as given; the byte array is kept by reference and may be null.
		/// </summary>
		public FileDownloadData(bool Successful, string ErrCode, bool LocalCacheUptoDate, byte[] DownloadedData)
		{
			this.requestSuccessful = Successful;
			this.errorCode = ErrCode;
			this.useLocalCache = LocalCacheUptoDate;
			this.fileData = DownloadedData;
		} 
		#endregion

		#region Public Properties
		public bool RequestSuccessful { get { return this.requestSuccessful; } }
		public string ErrorCode { get { return this.errorCode; } }
		public bool UseLocalCache { get { return this.useLocalCache; } }
		public byte[] FileData { get { return this.fileData; } } 
		#endregion
	}
}
