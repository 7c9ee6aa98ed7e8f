using Belnevan.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
	/// <summary>
	/// Provides access to file version and base transform 
	/// </summary>
	internal class VersionTransform
	{
		/// <summary>
		/// Returns string value within the given document ( using search parameters ) as logic may change depending on the document 
		/// </summary>
		/// <param name="doc">XDocument: XLinq document created from the project file </param>
		/// <param name="ContainerNameAttr">SimpleProperty: Name in a file </param>
		/// <param name="PropertyAttr">string: Name Attribute</param>
		/// <param name="IsComplex">bool: Complex Property (True) Simple Property (False) </param>
		/// <returns></returns>
		private string GetValue(XElement doc, string ContainerNameAttr, string PropertyAttr, bool IsComplex = false)
		{
			/*Searching within all the Datafields for "eDataObjectType" being "CL_ModelOptions" */
			var value = IsComplex == false
					 ? doc.Descendants("DataObject").Where(e => string.Compare(e.Attribute("eDataObjectType").Value, ContainerNameAttr, true) == 0)
					 : doc.Descendants("ComplexProperty").Where(e => string.Compare(e.Attribute("Name").Value, ContainerNameAttr, true) == 0);

			/*Example: within "DiagnosticOptions" search for "EnableExpoAdj"*/
			return
				 value.Descendants("SimpleProperty").Where(e => string.Compare(e.Attribute("Name").Value, PropertyAttr, true) == 0).First().Value;
		}

		/// <summary>
		/// Transformation from verion 0 to version 1
		/// </summary>
		/// <param name="doc">Project file</param>
		/// <returns>true or false depending on success</returns>
		public bool TO_Ver1(ref XDocument doc)
		{
			try
			{
				/*
				* Transformation from version 0 to 1 outlined here:
				*
				* Segment Property bag
				* ********************************
				* ComplexProperty (Name="CL_ModelOptions")
				*    ComplexProperty (Name="Paid_DiagnosticOptions")
				*       Get string for direvative value from here SimpleProperty Name="EnableExpoAdj" 
				*       Remove eDataObjectType= "CL_details/pay"
				*
				*    ComplexProperty (Name="Incd_DiagnosticOptions")
				*       Get string for direvative value from here SimpleProperty Name="EnableExpoAdj"
				*       Remove eDataObjectType= "CL_details/incurred"
				*
				*    Insert the latest converted data onto "CL_ModelOptions" ( one after the first complex property found)

				    There are two locations where this information could be (one in ModelOptions and in DiagnosticOptions) 
					*Find string value for "EnableExpoAdj"
					*
				*/
				foreach (var segment in doc.Descendants("Segment").Select(e => e))
				{
					// Queries are lazy, so each First() call below re-runs this search; the added
					// properties do not change which element it finds.
					var CLOptions = segment.Descendants("DataObject").Where(e => e.Attribute("eDataObjectType").Value == "CL_ModelOptions");

					//It is assumed that Paid and Incd are the same for version 0
					string EnableExpoAdj_P = GetValue(segment, "Paid_DiagnosticOptions", "EnableExpoAdj");
					string EnableExpoAdj_I = GetValue(segment, "Incd_DiagnosticOptions", "EnableExpoAdj");

					string ChainLatestN_P = GetValue(segment, "Paid_DiagnosticOptions", "ChainLatestN");
					string ChainLatestN_I = GetValue(segment, "Incd_DiagnosticOptions", "ChainLatestN");

					string EnableResZero_P = GetValue(segment, "Paid_DiagnosticOptions", "EnableResZero");
					string EnableResZero_I = GetValue(segment, "Incd_DiagnosticOptions", "EnableResZero");

					//File manipulations
					//Insert bottom up
					CLOptions.First().Add(new XElement("SimpleProperty", EnableExpoAdj_P,
						new XAttribute("Name", "EnableExpoAdjP")));

					CLOptions.First().Add(new XElement("SimpleProperty", EnableExpoAdj_I,
						new XAttribute("Name", "EnableExpoAdjI")));

					CLOptions.First().Add(new XElement("SimpleProperty", ChainLatestN_P,
						new XAttribute("Name", "ChainLatestNP")));

					CLOptions.First().Add(new XElement("SimpleProperty", ChainLatestN_I,
						new XAttribute("Name", "ChainLatestNI")));

					CLOptions.First().Add(new XElement("SimpleProperty", EnableResZero_P,
						new XAttribute("Name", "EnableResZeroP")));

					CLOptions.First().Add(new XElement("SimpleProperty", EnableResZero_I,
						new XAttribute("Name", "EnableResZeroI")));

					// Removal relies on every DataObject in the segment having an eDataObjectType
					// attribute.
					segment.Descendants("DataObject").Where(e => string.Compare(e.Attribute("eDataObjectType").Value, "Paid_DiagnosticOptions", true) == 0).Remove();
					segment.Descendants("DataObject").Where(e => string.Compare(e.Attribute("eDataObjectType").Value, "Incd_DiagnosticOptions", true) == 0).Remove();

					var paidIncdModelOptions = segment.Descendants("ComplexProperty").Where(e => e.Attribute("Name").Value == "DiagnosticOptions");

					// Read before line 509 clears the simple properties these values live in.
					string EnableExpoAdj = GetValue(segment, "DiagnosticOptions", "EnableExpoAdj", true);
					string ChainLatestN = GetValue(segment, "DiagnosticOptions", "ChainLatestN", true);
					string EnableResZero = GetValue(segment, "DiagnosticOptions", "EnableResZero", true);

					paidIncdModelOptions.Elements("SimpleProperty").Select(e => e).Remove();

					// Defaults for options that format 0 did not store.
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", "false", new XAttribute("Name", "IncdCL_EnableLimitIncHistorical")));
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", "false", new XAttribute("Name", "IncdCL_EnableLimitIncFuture")));
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", "Residuals", new XAttribute("Name", "Incd_ResidualOption")));
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", "false", new XAttribute("Name", "PaidCL_EnableLimitIncHistorical")));
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", "false", new XAttribute("Name", "PaidCL_EnableLimitIncFuture")));
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", "Residuals", new XAttribute("Name", "Paid_ResidualOption")));
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", "false", new XAttribute("Name", "EnablePrcsVar")));
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", "Gamma", new XAttribute("Name", "PrVrDist")));
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", "false", new XAttribute("Name", "EnableShiftDist")));

					// these will be part of "Diagnostic options" and will incorporate the format 1 values instead of 0
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", EnableExpoAdj, new XAttribute("Name", "EnableExpoAdjP")));
					// Incurred settings keep the same format 0 values as paid ones.
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", EnableExpoAdj, new XAttribute("Name", "EnableExpoAdjI")));

					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", ChainLatestN, new XAttribute("Name", "ChainLatestNP")));
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", ChainLatestN, new XAttribute("Name", "ChainLatestNI")));

					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", EnableResZero, new XAttribute("Name", "EnableResZeroP")));
					paidIncdModelOptions.First().Add(new XElement("SimpleProperty", EnableResZero, new XAttribute("Name", "EnableResZeroI")));

				}
				return true;
			}
			catch (Exception e)
			{
				// Any failure is reported and turned into a false result, which ApplyTransforms
				// then raises as an exception; partial edits already made to the document stay in
				// place.
				ErrorHandler.Report("Failed transform from format 0 to format 1 - " + e.ToString());
			}
			return false;
		}

		/// <summary>
		/// Provides transformation from version 1 to version 2
		/// </summary>
		/// <param name="doc">XDocument : Project file</param>
		/// <returns>Transform Success (True) Failed (False)</returns>
		public bool TO_Ver2(ref XDocument doc)
		{
			throw new NotImplementedException("Transform not implemented");
		}

		/// <summary>
		/// Provides transformation from version 2 to version 3
		/// </summary>
		/// <param name="doc">XDocument : Project file</param>
		/// <returns>Transform Success (True) Failed (False)</returns>
		public bool TO_Ver3(ref XDocument doc)
		{
			throw new NotImplementedException("Transform not implemented");
		}

		/// <summary>
		/// Provides transformation from version 3 to version 4
		/// </summary>
		/// <param name="doc">XDocument : Project file</param>
		/// <returns>Transform Success (True) Failed (False)</returns>
		public bool TO_Ver4(ref XDocument doc)
		{
			throw new NotImplementedException("Transform not implemented");
		}

		/// <summary>
		/// Provides transformation from version 4 to version 5
		/// </summary>
		/// <param name="doc">XDocument : Project file</param>
		/// <returns>Transform Success (True) Failed (False)</returns>
		public bool TO_Ver5(ref XDocument doc)
		{
			throw new NotImplementedException("Transform not implemented");
		}

		/// <summary>
		/// Each transformation is version specific something that is applied to the one version of a project to make it that of the next or current one.
		/// This method calls all the valid transformations to update the current project file.
		/// </summary>
		/// <param name="RequiredVersion">Int32: Required version</param>
		/// <param name="doc">XDocument: Project file</param>
		public static void ApplyTransforms(int RequiredVersion, ref XDocument doc)
		{
			// Transforms run one version step at a time, so a file at version 0 needing version 3
			// runs TO_Ver1, TO_Ver2 and TO_Ver3 in order.
			var Version = FileVersion(doc); //Read in the current file version, base zero.
			VersionTransform TF = new VersionTransform(); //Create a transform object
			Type TFClass = TF.GetType(); //Get type information from this object

			while (Version < RequiredVersion)
			{
				string method = "TO_Ver" + (Version + 1);

				// The method is found by name at run time; a missing TO_VerN makes GetMethod
				// return null and Invoke throw. The doc is passed in an argument array, so
				// reassignment of the ref parameter inside a transform does not reach the caller's
				// variable.
				var result = TFClass.GetMethod(method).Invoke(TF, new object[] { doc }); //use type information to call the method entitled TO_Ver2, 3, 4 etc
				// Transforms that throw are not caught here, so their exception passes straight to
				// the caller.
				if ((bool)result == false)
				{
					ErrorHandler.Report("Failed to transform file using " + method);
					throw new Exception("Failed to transform file using " + method);
				}

				Version++;
			}
		}

		/// <summary>
		/// Gets the file version, this value is stored in the projects attributes; "Version" see below:
		///   <code>
		///       <Aejis+Project Version="1">
		///   </code>
		/// </summary>
		/// <param name="doc">XDocument: Project</param>
		/// <returns>Int32: Valid project version</returns>
		public static int FileVersion(XDocument doc)
		{
			try
			{
				/*Get all items which contain the "Aejis+Project" tag*/
				IEnumerable<XElement> ProjectVersion = doc.Descendants(Belnevan.Client.Common.Utilities.ApplicationName + "Project").Where(e => e.Attribute("Version") != null).Select(items => items);

				if (ProjectVersion == null || ProjectVersion.Count() == 0) //This is an old style AEJIS file and should be marked as zero.
				{
					/*Get all items which contain the "Aejis+Project" tag*/
					ProjectVersion = doc.Descendants(Belnevan.Client.Common.Utilities.ApplicationCodeName + "Project").Where(e => e.Attribute("Version") != null).Select(items => items);

				}

				if (ProjectVersion == null || ProjectVersion.Count() == 0) //No file version infomration found; version zero base
					return 0;

				// ProjectVersion.First(): Reads the first item which should contain the version attribute
				// Attribute("Version"): Selects the version attribute
				// Value: gets the attribute value within the str
				// Convert.Toint32(): converts that string to it's int representation
				return Convert.ToInt32(ProjectVersion.First().Attribute("Version").Value.ToString());
			}
			catch (Exception E)
			{
				ErrorHandler.Report("Failed to find file version - " + E.ToString());
				throw new Exception("Failed to find file version number in project file");
			}
		}
	}
}
