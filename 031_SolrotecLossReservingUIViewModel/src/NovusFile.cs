/*
 * Declares a file reader that loads a whole project or a single segment from a Stream or an
 * XElement, optionally limited to data. It also hands out a Serializer for a given object, and
 * reports IsLoading and IsSystemFile.
 */
using System.IO;
using System.Xml.Linq;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public interface NovusFile
	{
		bool IsLoading { get; }

		bool IsSystemFile { get; }

		void ReadAll(Stream s, IProjectViewModel project);

		void ReadSegment(Stream s, Segment segment, IProjectViewModel project, bool dataOnly);

		void ReadSegment(XElement element, Segment segment, IProjectViewModel project, bool dataOnly);

		Serializer GetSerializer(object obj, XElement element = null);
	}
}
