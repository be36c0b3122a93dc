/*
 * Delivers a batch of position rows; the list is held by reference, not copied.
 */
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
	public class PositionsUpdateEventArgs
	{
		#region Constructors

		public PositionsUpdateEventArgs(List<PositionMessage> PositionMessages)
		{
			this.positionMessageCollection = PositionMessages;
		} 
		#endregion

		#region Private Variables
		private List<PositionMessage> positionMessageCollection;
		#endregion

		#region Public Properties
		public List<PositionMessage> PositionMessageCollection { get { return this.positionMessageCollection; } }

		
		#endregion
	}
}
