/*
 * Static helpers for the printing feature. Small lookups classify a data object id: its type,
 * table or graph, user-defined or system, short id, and status icon. A path test decides whether a
 * data path counts as a stochastic table. The main flow saves and loads print lists.
 * PrintListToXml builds one AriusPrintList element, which is then saved to a file or turned into a
 * string or JSON. Loading maps each child element back to a PrintingItem by element name through
 * CreatePrintingItem. It also guarantees that the resulting list starts with a page-setup
 * composite item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using Prirebex.Model;

using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;

using Newtonsoft.Json;

namespace Solrotec.LossReserving.UI.ViewModel.Printing
{
	public static class PrintingHelper
	{
		public static DataObjectType GetDataObjectType(int rpid)
		{
			return XEngine.GetDataObjectType(rpid);
		}

		public static bool IsRPTable(int rpid)
		{
			// A table here means any id that XEngine does not classify as a graph id.
			return XEngine.IsIDForGraph(rpid) is false;
		}

		public static bool IsStochasticTable(string dataPath)
		{
			// Null or empty paths are never stochastic tables.
			if (string.IsNullOrEmpty(dataPath))
			{
				return false;
			}

			// A path qualifies only if it contains ".Tables." or ".Options." and none of the four
			// printing-summary segments below. For example, "X.Tables.Foo" gives true,
			// "X.Tables.PrintingKate" gives false, and "X.Graphs.Foo" gives false.
			if (dataPath.Contains(".Tables.") || dataPath.Contains(".Options."))
			{
				if (dataPath.Contains(".PrintingIncrementals")
					|| dataPath.Contains(".PrintingKate")
					|| dataPath.Contains(".PrintingTailFactor")
					|| dataPath.Contains(".PrintingSettingsSummary"))
				{
					return false;
				}

				return true;
			}

			return false;
		}

		public static int GetShortId(int rpid)
		{
			// Keeps the last three decimal digits, so 12345 gives 345. C# remainder takes the sign
			// of the dividend, so -12345 gives -345.
			return rpid % 1000;
		}

		/// <summary>
		/// Get string value for table type 1: "User Defined" or "System". 
		/// </summary>
		public static string GetTableType1(int rpid)
		{
			if (XEngine.IsUserDefined(rpid))
			{
				return "User Defined";
			}

			return "System";
		}

		/// <summary>
		/// Get string value for table type 2 by table's DataObjectType.
		/// </summary>
		/// <param name="dataObjectType"></param>
		/// <returns></returns>
		public static string GetTableType2(DataObjectType dataObjectType)
		{
			return Belnevan.Client.Common.CatalogItem.ToString(dataObjectType);
		}

		/// <summary>
		/// Get icon path for the specified data object id.
		/// </summary>
		/// <param name="project">The project that contains the specified data object id.</param>
		/// <param name="rpid">The id of a data object.</param>
		/// <returns></returns>
		public static string GetStatusIconPath(Project project, int rpid)
		{
			if (project == null)
			{
				// With no project there is no status to read, so the blank icon is returned. Any
				// status other than the three listed below also gets the blank icon.
				return "pack://application:,,,/Solrotec.LossReserving.UI.Views;component/Images/empty16.png";
			}

			return project.GetDataObjectStatus(rpid) switch
			{
				DataObjectStatus.Current => "pack://application:,,,/Solrotec.LossReserving.UI.Views;component/Images/check_forTree_16.png",
				DataObjectStatus.Stale => "pack://application:,,,/Solrotec.LossReserving.UI.Views;component/Images/calculator_forTree_16.png",
				DataObjectStatus.Locked => "pack://application:,,,/Solrotec.LossReserving.UI.Views;component/Images/locked_16.png",
				_ => "pack://application:,,,/Solrotec.LossReserving.UI.Views;component/Images/empty16.png"
			};
		}

		/// <summary>
		/// Gets the current <see cref="Project"/>.
		/// </summary>
		/// <returns></returns>
		public static Project GetCurrentProject()
		{
			// Walks the chain from project model to current LOB to project, returning null as soon
			// as any link is missing, and only then converts it to the model project.
			var projectVM = ObjectManager.Instance.ProjectModel;

			if (projectVM == null)
			{
				return null;
			}

			var lob = projectVM.CurrentLOB;

			if (lob == null)
			{
				return null;
			}

			var vm_project = lob.Project;

			if (vm_project == null)
			{
				return null;
			}

			return vm_project.GetRPProject();
		}

		/// <summary>
		/// Serialize <paramref name="printingItems"/> to JSON format.
		/// </summary>
		/// <param name="printingItems"></param>
		/// <returns></returns>
		public static string SerializePrintListToJson(IEnumerable<PrintingItem> printingItems)
		{
			// Json.NET converts from an XmlNode, so the XElement tree is first loaded into an
			// XmlDocument through a reader. The root name AriusPrintList becomes the top JSON
			// property.
			var xe = PrintListToXml(printingItems);

			var xmlDoc = new XmlDocument();

			using (var xmlReader = xe.CreateReader())
			{
				xmlDoc.Load(xmlReader);
			}

			return JsonConvert.SerializeXmlNode(xmlDoc);
		}

		/// <summary>
		/// Serialize <paramref name="printingItems"/> to plain string.
		/// </summary>
		/// <param name="printingItems"></param>
		/// <returns></returns>
		public static string SerializePrintListToString(IEnumerable<PrintingItem> printingItems)
		{
			// Returns indented XML text of the same element that SavePrintList writes.
			return PrintListToXml(printingItems).ToString();
		}

		/// <summary>
		/// Write print list to xml string.
		/// </summary>
		/// <param name="printingItems"></param>
		/// <returns></returns>
		public static XElement PrintListToXml(IEnumerable<PrintingItem> printingItems)
		{
			var xe = new XElement("AriusPrintList");

			// Only items implementing IPrintToXml are written; others are dropped without notice.
			// Empty input yields an empty AriusPrintList element.
			foreach (var item in printingItems.OfType<IPrintToXml>())
			{
				xe.Add(item.ToXml());
			}

			return xe;
		}

		/// <summary>
		/// Saves the items specified in <paramref name="printingItems"/> to xml file specified in <paramref name="fileName"/>
		/// </summary>
		/// <param name="fileName"></param>
		/// <param name="printingItems"></param>
		public static void SavePrintList(string fileName, IEnumerable<PrintingItem> printingItems)
		{
			// XElement.Save replaces any existing file at that path.
			PrintListToXml(printingItems).Save(fileName);
		}

		private static PrintingItem CreatePrintingItem(XElement xe)
		{
			// Element names are compared as namespace-free XNames, so a child element in a
			// namespace matches none of these branches.
			if (xe.Name == "DeterministicTableItem")
			{
				return PrintingPageDeterministicTableItem.FromXml(xe);
			}

			if (xe.Name == "DeterministicGraphItem")
			{
				return PrintingPageDeterministicGraphItem.FromXml(xe);
			}

			if (xe.Name == "StochasticItem")
			{
				return PrintingPageStochasticItem.FromXml(xe);
			}

			if (xe.Name == "PrintingPageSetupCompositeItem")
			{
				return PrintingPageSetupCompositeItem.FromXml(xe);
			}

			if (xe.Name == "PageOrientationItem")
			{
				return PrintingPageOrientationItem.FromXml(xe);
			}

			if (xe.Name == "PageScalingItem")
			{
				return PrintingPageScalingItem.FromXml(xe);
			}

			if (xe.Name == "PageHeaderItem")
			{
				return PrintingPageHeaderItem.FromXml(xe);
			}

			if (xe.Name == "TableTitleItem")
			{
				return PrintingTableTitleItem.FromXml(xe);
			}

			if (xe.Name == "PageFooterItem")
			{
				return PrintingPageFooterItem.FromXml(xe);
			}

			if (xe.Name == "PageSizeItem")
			{
				return PrintingPageSizeItem.FromXml(xe);
			}

			if (xe.Name == "PageMarginItem")
			{
				return PrintingPageMarginItem.FromXml(xe);
			}

			if (xe.Name == "PageBreakItem")
			{
				return PrintingPageBreakItem.FromXml(xe);
			}

			if (xe.Name == "NextPageNumberItem")
			{
				return PrintingNextPageNumberItem.FromXml(xe);
			}

			if (xe.Name == "PrintingPrintOptionsItem")
			{
				return PrintingPrintOptionsItem.FromXml(xe);
			}

			if (xe.Name == "NextPrintLevelItem")
			{
				return PrintingNextPrintLevelItem.FromXml(xe);
			}

			if (xe.Name == "SetPrintLevelValueItem")
			{
				return PrintingSetPrintLevelValueItem.FromXml(xe);
			}

			if (xe.Name == "PrintingPagePrintLevelItem")
			{
				return PrintingPagePrintLevelItem.FromXml(xe);
			}

			// An unrecognised element gives null, and both loaders filter nulls out. This means
			// unknown entries in a file are skipped rather than raising an error.
			return null;
		}

		/// <summary>
		/// Load print list from xml file specified in <paramref name="fileName"/>.
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static IEnumerable<PrintingItem> LoadPrintList(string fileName, System.Func<int, string> nameProvider)
		{
			var doc = XDocument.Load(fileName).Root;

			if (doc == null)
			{
				throw new System.ArgumentException("Wrong file format");
			}

			var printingItems = new List<PrintingItem>();

			// The root's local name is checked, so any other root yields no loaded items, but the
			// call still succeeds.
			if (doc.Name.LocalName == "AriusPrintList")
			{
				printingItems.AddRange(doc.Elements().Select(CreatePrintingItem).Where(i => i != null));
			}

			// Ensures the page-setup composite item is first. It is inserted when the list is
			// empty, or when the first loaded item is something else. An existing setup item
			// further down is not moved.
			if (printingItems.FirstOrDefault() is not PrintingPageSetupCompositeItem)
			{
				printingItems.Insert(0, new PrintingPageSetupCompositeItem());
			}

			return printingItems;
		}

		/// <summary>
		/// Load print list from xml file specified in <paramref name="doc"/>.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		public static IEnumerable<PrintingItem> LoadPrintList(XElement doc)
		{
			// Same rules as the file-based overload, for an element that has already been parsed.
			// A null element raises ArgumentException.
			if (doc == null)
			{
				throw new System.ArgumentException("Wrong file format");
			}

			var printingItems = new List<PrintingItem>();

			if (doc.Name.LocalName == "AriusPrintList")
			{
				printingItems.AddRange(doc.Elements().Select(CreatePrintingItem).Where(i => i != null));
			}

			if (printingItems.FirstOrDefault() is not PrintingPageSetupCompositeItem)
			{
				printingItems.Insert(0, new PrintingPageSetupCompositeItem());
			}

			return printingItems;
		}
	}
}
