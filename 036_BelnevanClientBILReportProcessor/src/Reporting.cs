/*
 * Collects snapshot images with their segment names in one shared instance and then turns them
 * into a Word report. Callers queue items with AddItem and later call CreateReport. CreateReport
 * writes an XML index of the queue to a folder under the user's documents, then has WordAutomation
 * fill the segment and project templates, or insert every image for a freeform template. It can
 * then print or open the result, deletes the files in that folder and clears the queue. Word
 * availability is probed once and cached for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Belnevan.Client.BIL.BusinessLogic;
using Belnevan.Client.BIL.BusinessLogic.DataObjects;
using Belnevan.Client.Common;

namespace Belnevan.Client.BIL.ReportProcessor
{
	public sealed class Reporting
	{
		public Reporting()
		{
			WordIsAvailable();
		}

		enum WordStatus
		{
			Available,
			NotAvailable,
			NotChecked
		}

		/// <summary>
		/// Starts as NotChecked; WordIsAvailable replaces it with the result of the first probe and
		/// never sets it back.
		/// </summary>
		private WordStatus _WS = WordStatus.NotChecked;

		public static Reporting Instance
		{
			get { return _Reporting; }
		}

		/// <summary>
		/// Constructing the instance probes Word at once, so the check happens when the type is
		/// first initialized.
		/// </summary>
		private static Reporting _Reporting = new Reporting();
		/// <summary>
		/// Relative to the Personal special folder; the index goes here, and after a report every
		/// file here and in its direct subfolders is deleted.
		/// </summary>
		private static string ImagesDirectory = "\\ExportTestImages\\";
		private static string Index = "Index.xml";

		private List<ReportItem> ReportItems = new List<ReportItem>();

		/// <summary>
		/// Returns false only if probing or adding throws; when Word is unavailable the item is
		/// skipped and true is still returned.
		/// </summary>
		public bool AddItem(string QualifiedSnapshotFilename, string NovusObjectID, string SegmentName = "")
		{
			bool Success = true;

			try
			{
				if (WordIsAvailable())
				{
					ReportItems.Add(new ReportItem
					{
						QualifiedSnapshotFilename = QualifiedSnapshotFilename,
						NovusObjectID = NovusObjectID,
						SegmentName = SegmentName
					});
				}
			}
			catch (Exception)
			{
				Success = false;
			}

			return Success;
		}

		/// <summary>
		/// Items with a null or empty segment name match every segment. For example, with items in
		/// "A", "B" and "", the call for "A" returns the "A" item and the "" item.
		/// </summary>
		private List<ReportItem> FindSegmentImages(List<ReportItem> AllImages, string SegmentName)
		{
			return AllImages.Where(RI =>
			{
				return string.Compare(SegmentName, RI.SegmentName) == 0 || string.IsNullOrEmpty(RI.SegmentName);
			}).ToList();
		}

		/// <summary>
		/// The file is overwritten each time, and any exception is swallowed, so the report is
		/// still attempted without an index.
		/// </summary>
		private void WriteImageIndex()
		{
			try
			{
				string CompletePath = String.Format(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + ImagesDirectory + "{0}", Index);
				var index = new StreamWriter(CompletePath, false);
				index.WriteLine(@"<index>");
				foreach (ReportItem eimg in ReportItems)
				{
					index.WriteLine(eimg.ToXML());
				}
				index.WriteLine(@"</index>");
				index.Close();
			}
			catch (Exception AnyEx)
			{
				AnyEx.ToString();
			}
		}

		public bool CreateReport(Project project,
										string SegmentTemplatePath = "",
										string ProjectTemplatePath = "",
										string SaveAsTemplatePath = "",
										WdSaveFormat ReportType = WdSaveFormat.wdFormatDocumentDefault,
										bool PrintReport = false,
										bool PreviewReport = false,
										List<string> sUIDS = null)
		{
			if (sUIDS != null && sUIDS.Count == 0) sUIDS = null;

			bool retVal = true;
			WordAutomation WA = null;
			try
			{
				if (!WordIsAvailable())
				{
					ReportItems.Clear();
					return false;
				}
				WriteImageIndex();
				ErrorHandler.Report("Generating report...", null, ErrorHandler.ReportType.Output, null);
				WA = new WordAutomation(project);

				// The literal path "Freeform" selects the branch that inserts all images without
				// templates.
				if (ProjectTemplatePath != "Freeform")
				{
					//Assign Images to Segment Templates
					ReportItems.Sort((x, y) =>
					{
						return string.CompareOrdinal(x.SegmentName, y.SegmentName);
					});
					// Keeps one entry per distinct non-empty segment name and fills a copy of the
					// segment template with that segment's matching images. Any result with an
					// empty path is dropped.
					var TempWordDocList = ReportItems.GroupBy(s => s.SegmentName).Select(g => g.First()).ToList().Where(s => !string.IsNullOrEmpty(s.SegmentName)).Select(s => new { s, RelevantImages = FindSegmentImages(ReportItems, s.SegmentName) }).Select(g => WA.ProcessImagePlaceholders(SegmentTemplatePath, g.RelevantImages, g.s.SegmentName)).Where(TempWordDoc => !string.IsNullOrEmpty(TempWordDoc)).ToList();
					// The project template receives every queued item under an empty segment name.
					var ReportItemsDoc = WA.ProcessImagePlaceholders(ProjectTemplatePath, ReportItems, "");

					if (File.Exists(SaveAsTemplatePath)) File.Delete(SaveAsTemplatePath);

					// Printing happens only when ProcessProject reports success; the temporary
					// documents are deleted either way.
					if (WA.ProcessProject(ReportItemsDoc, SaveAsTemplatePath, ReportType, TempWordDocList, true, "png"))
					{
						if (PrintReport)
						{
							WA.PrintDocument(SaveAsTemplatePath);
						}
					}
					DeleteTempFile(ReportItemsDoc);
					foreach (string TempWordDoc in TempWordDocList)
					{
						DeleteTempFile(TempWordDoc);
					}
				}
				else
				{
					//Freeform report template - add all images
					if (ReportItems.Count > 0)
						WA.addImagesFromImageListWithNoFormatting(ReportItems, SaveAsTemplatePath, ReportType, "png");
				}

				WA.CloseWordIntance();
				// Cleared so that the catch block does not try to close the same Word instance a
				// second time.
				WA = null;

				//Delete Image and Index
				DirectoryInfo di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + ImagesDirectory);
				// Only files are removed; the subfolders themselves and anything nested deeper
				// remain.
				foreach (FileInfo file in di.GetFiles())
				{
					file.Delete();
				}
				foreach (DirectoryInfo subDirectory in di.GetDirectories())
				{
					foreach (FileInfo file in subDirectory.GetFiles())
					{
						file.Delete();
					}
				}

				if (PreviewReport && ReportItems.Count > 0)
				{
					Process.Start(SaveAsTemplatePath);
				}
				// An empty queue counts as failure even when nothing threw.
				if (ReportItems.Count == 0)
				{
					retVal = false;
				}
			}
			catch (Exception)
			{
				// Any failure returns false and still tries to close Word, ignoring errors from
				// that attempt.
				retVal = false;
				if (WA != null)
				{
					try
					{
						WA.CloseWordIntance();
					}
					catch (Exception)
					{
					}
				}
			}

			// Reached on every path except the early return, which clears the queue itself, so
			// each report starts from an empty queue.
			ReportItems.Clear();
			WA = null;
			return retVal;
		}

		private static void DeleteTempFile(string filePath)
		{
			FileInfo fi = new FileInfo(filePath);
			if (fi.Exists)
			{
				fi.Delete();
			}
		}

		/// <summary>
		/// Only the first call queries WordAutomation, so a later change in Word's presence is not
		/// noticed.
		/// </summary>
		public bool WordIsAvailable()
		{
			if (_WS == WordStatus.NotChecked)
			{
				_WS = WordAutomation.WordIsAvailable(false, false)
					? WordStatus.Available
					: WordStatus.NotAvailable;
			}

			return (_WS == WordStatus.Available);
		}
	}

	/// <summary>
	/// One queued image with its object id and segment; an empty segment means the image is shared
	/// by all segments.
	/// </summary>
	[Serializable]
	public sealed class ReportItem
	{
		private string _qualifiedSnapshotFilename;
		private string _novusObjectID;
		private string _segmentName;

		public String QualifiedSnapshotFilename
		{
			get { return _qualifiedSnapshotFilename; }
			set { _qualifiedSnapshotFilename = value; }
		}

		/// <summary>
		/// The picture that stands for the snapshot while placeholders are matched. No smaller copy
		/// is made of a snapshot, so it is the snapshot file itself.
		/// </summary>
		public String QualifiedThumbnailFilename
		{
			get { return _qualifiedSnapshotFilename; }
		}

		public String NovusObjectID
		{
			get { return _novusObjectID; }
			set { _novusObjectID = value; }
		}

		public String SegmentName
		{
			get { return _segmentName; }
			set { _segmentName = value; }
		}

		public String ToXML()
		{
			// For snapshot "a.png", id "7" and segment "", this gives
			// <reportitem><snapshot>a.png</snapshot><id>7</id><segment></segment></reportitem>.
			return "<reportitem><snapshot>" + QualifiedSnapshotFilename + "</snapshot><id>" + NovusObjectID + "</id><segment>" + SegmentName + "</segment></reportitem>";
		}
	}
}
