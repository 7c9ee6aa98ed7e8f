/*
 * Reads a stored project: its shape, segment definitions and global footnotes, then for each
 * segment its exhibits, cell notes and data. ReadSegmentData loads that data into a Segment of the
 * given project view model, and GetXmlStream returns the XML itself as a stream.
 */
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.ReservePro.ObjectModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    public interface IProjectDataReader
    {
        IProjectShape Shape { get; }
        IEnumerable<ISegmentDefinition> Segments { get; }
        IDictionary<int, string> GlobalFootnotes { get; }

        IEnumerable<IExhibitData> ReadProjectSegmentExhibits(string uid);
        Project GetXProject(ISegmentDefinition seg);
        void ReadSegmentData(ISegmentDefinition segDef, Segment segment, IProjectViewModel pvm);
        String GetCellNotes(ISegmentDefinition sd);

        Stream GetXmlStream();
    }
}
