/*
 * Extends ISpecialSerializer with the owning ISegment and an eDataObjectType export id for the
 * object.
 */
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface IDataObjectSerializer : ISpecialSerializer
	{
		ISegment SegmentOwner { get; }

		eDataObjectType GetObjectExportID();
	}
}
