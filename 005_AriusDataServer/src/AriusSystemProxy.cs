/*
 * Serves reads and writes of a project's segment tables, addressed by segment name, table type and
 * table id. Each request goes through GetNode, which keeps a tree of nodes keyed by those three
 * values and builds an adapter for a node the first time it is reached. GetData, SetData,
 * GetColumnLabels and GetTableParts then forward to that cached adapter and turn any exception
 * into a reported error and a null or false result. The proxy also saves replacement XML into the
 * project and compares the file's time on disk with LastWriteTime.
 */
using System;
using System.Linq;
using System.IO;

using NovusCOM;
using Solrotec.LossReserving.UI.ViewModel;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Belnevan.Client.Common;

namespace AriusDataServer
{
    public class AriusSystemProxy : NCProjectController
    {
        /// <summary>
        /// Lives as long as the proxy, so an adapter built for a table is reused on every later
        /// call with the same three keys.
        /// </summary>
        private MagicNode _root;
        public AriusSystemProxy()
        {
            this._root = new MagicNode();
        }

        /// <summary>
        /// While null, IsFlushNeeded answers false.
        /// </summary>
        public DateTime? LastWriteTime { get; set; }

        public string Filename { get; set; }

        /// <summary>
        /// partRef takes no part in the lookup. The cache key uses segname as given, while
        /// GetSegmentByName matches without regard to case, so "Seg" and "seg" get separate nodes
        /// and separate adapters for the same segment.
        /// </summary>
        private MagicNode GetNode(string segname, string tableType, int tableId, object partRef)
        {
            var node = this._root[segname][tableType][tableId];
            if (node.Value == null)
            {
                // Null when no segment has that name; the next line then throws, and the public
                // caller reports the error.
                var segment = this.GetSegmentByName(segname);

                // Model kinds are probed in this order: input, scalar, method, report (also
                // wrapped as a method), exhibit. If none yields an adapter, Value stays null and
                // the caller's call on it throws. The empty node is probed again on the next
                // request.
                segment.GetInputModel(tableId).DoIf<IInputModel>(m => node.Value = new InputAdapter(segment.Model, m));

                node.Value.DoIfNull(() => segment.GetScalarModel(tableId).DoIf<IScalarModel>(m => node.Value = new ScalarAdapter(m)));
                node.Value.DoIfNull(() => segment.GetMethodModel(tableId).DoIf<IMethodModel>(m => node.Value = new MethodAdapter(m)));
                node.Value.DoIfNull(() => segment.GetReportModel(tableId).DoIf<IMethodModel>(m => node.Value = new MethodAdapter(m)));
                node.Value.DoIfNull(() => segment.GetExhibitModel(tableId).DoIf<IExhibitModel>(m => node.Value = new ExhibitAdapter(m)));
            }
            return node;
        }

        public object GetData(string segname, string tableType, int tableId, object partRef)
        {
            try
            {
                return this.GetNode(segname, tableType, tableId, partRef).Value.GetData(partRef);
            }
            catch (Exception ex)
            {
                // Only GetData reports the full request context; the other entry points report
                // just the exception message.
                ErrorHandler.Report(string.Format("Error on GetData for Segment: '{0}', TableType: '{1}', TableId: '{2}', PartRef: '{3}'", segname ?? "", tableType ?? "", tableId, partRef ?? ""), ex);
            }
            return null;
        }

        public bool SetData(string segname, string tableType, int tableId, object partRef, object value)
        {
            try
            {
                return this.GetNode(segname, tableType, tableId, partRef).Value.SetData(partRef, value);
            }
            catch (Exception ex)
            {
                ErrorHandler.Report(ex.Message);
            }
            return false;
        }

        public object GetColumnLabels(string segname, string tableType, int tableId, object partRef)
        {
            try
            {
                return this.GetNode(segname, tableType, tableId, partRef).Value.GetColumnLabels(partRef);
            }
            catch (Exception ex)
            {
                ErrorHandler.Report(ex.Message);
            }
            return null;
        }

        public object GetTableParts(string segname, string tableType, int tableId)
        {
            try
            {
                return this.GetNode(segname, tableType, tableId, null).Value.GetTableParts();
            }
            catch (Exception ex)
            {
                ErrorHandler.Report(ex.Message);
            }
            return null;
        }

        public bool IsFlushNeeded()
        {
            if (!this.LastWriteTime.HasValue)
                return false;

            // Example: if the recorded time is 10:00 and the file was last written at 10:05, the
            // result is true.
            return File.GetLastWriteTime(this.Filename) > this.LastWriteTime.Value;
        }
        
        private Segment GetSegmentByName(string name)
        {
            return this.projectController.ProjectVM.Segments.Where(s => s.Name.EqualIgnoreCase(name)).FirstOrDefault();
        }

        public ProjectViewModel GetProject()
        {
            return this.projectController.GetProject();
        }

        public void WriteFile(string xml)
        {
            var project = this.GetProject();
            project.AlternateAriusXML = xml;
            this.projectController.SaveProjectSync(project);
        }
    }
}
