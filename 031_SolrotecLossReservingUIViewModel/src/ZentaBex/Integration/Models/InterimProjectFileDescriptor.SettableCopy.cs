/*
 * Mutable holder of an interim project file's details: its name and timestamp, workspace and
 * project identifiers, a description, and a flag about segment recalculation.
 */
using System;
using System.Diagnostics;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
	/// <summary>
	/// The debugger shows Name without quotes, followed by the timestamp.
	/// </summary>
	[DebuggerDisplay("{" + nameof(Name) + ",nq} (created: {" + nameof(TimeStamp) + "," + ")}")]
	public class InterimProjectFileDescriptor
	{
		public string Name { get; set; }
		public DateTime TimeStamp { get; set; }
		public int WorkspaceId { get; set; }
		/// <summary>
		/// Nullable, unlike WorkspaceId.
		/// </summary>
		public int? ProjectId { get; set; }
		public string ProjectGuid { get; set; }
		public string ProjectName { get; set; }
		public string ProjectType { get; set; }
		public string Description { get; set; }
		public bool SuppressSegmentRecalc { get; set; }
	}
}
