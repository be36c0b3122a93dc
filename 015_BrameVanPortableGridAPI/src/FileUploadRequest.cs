/*
 * Mutable bag of the values for a single file upload, including an AutoResetEvent the caller can
 * supply.
 */
using BrameVan.Portable.GlobalData;
using System.Threading;

namespace BrameVan.Portable.GridAPI
{
	public class FileUploadRequest
	{
		#region Public Properties

		public byte[] UploadContent { get; set; }
		public FileTypes FileType { get; set; }
		public string TimeStamp { get; set; }
		public string FileName { get; set; }
		public string ClientReferenceId { get; set; }
		public AutoResetEvent AutoResetEventObj { get; set; } 
		#endregion
	}
}
