using System;
using System.Linq;
using System.Windows;
using Belnevan.Client.Common;
using System.Xml;
using Prirebex.Model.Interface;
using System.Linq.Expressions;
using System.Xml.Serialization;
using System.Xml.Schema;


namespace Belnevan.Client.BIL.BusinessLogic.DataObjects
{
    public class LOB : IXmlSerializable
    {
        public delegate bool LOBCallback( LOB CurrentLOB, string Message, bool Success, object CallbackBag = null );

        bool _IsDirty = false;
        string _Name;
        string _Description;

        public bool IsDirty
        {
            get
            {
                // This is dirty when either the local flag or the symbol dictionary is dirty.
                if ( _IsDirty == true || SymbolData.IsDirty == true )
                {
                    return true;
                }

                return false;
            }
            set
            {
                _IsDirty = value;
                // Clearing also clears the symbol dictionary, which the getter reads as well.
                if ( value == false )
                    SymbolData.IsDirty = false;
            }
        }

        public SynchronizedDictionary<string, SymbolEntry> SymbolData { get; set; }

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;

                _IsDirty = true;

                if(SymbolData!=null)
                    SymbolData.TryAddValue ( "SheetName", new SymbolEntry ( "", "SheetName", _Name ) );
            }
        }

        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;

                _IsDirty = true;
            }
        }


        public string UID { get; set; }

        public Project Parent { get; set; }

        public LOB ( Project theParent )
        {
            SymbolData = new SynchronizedDictionary<string, SymbolEntry> ();

            _IsDirty = false;

            UID = Guid.NewGuid ().ToString();

            Parent = theParent;
        }


        #region Get Data

        /// <summary>
        /// This method returns true on success and populates the Value field (which is marked as an out value)
        /// with the MatlabShapeValue (may be gui-formated, it doesn't matter) converted to the shape and type
        /// described by MyValueInfo.
        /// </summary>
        public bool GetValueSync ( DataMap.DataMapItem TagInfo, ValueInfo MyValueInfo, out Object Value, bool WhenMissingUseProjectDefaults = true )
        {
            Value = null;

            try
            {
                // Calculated Value 
                if ( TagInfo.IsCalculated )
                {
                    // Calculated tags are computed from both the line-of-business and project
                    // symbols rather than read from the cache.
                    var retval = new BusinessLogic.ValueInfoEnvelope ( UID, "",
                                                                        TagInfo, MyValueInfo,
                                                                        SymbolData, Parent.ProjectGlobals.SymbolData,
                                                                        BusinessLogic.ValueInfoEnvelope.RequestType.GET_DATA_GUI_FORMAT, false );

                    Value = retval.RequestItem.Calculator ( retval );
                }
                else if ( !SymbolData.ContainsKey ( TagInfo.MatlabTagName ) && WhenMissingUseProjectDefaults == true )
                {
                    // Default was not found in LOB later - should be in Project
                    if ( Parent.ProjectGlobals.SymbolData.ContainsKey ( TagInfo.MatlabTagName ) )
                    {
                        // Grab the MatlabFormatted value from the Project (LOB should
                        // overwrite this when saving the settings; Project sets this value)
                        Value = Parent.ProjectGlobals.SymbolData [ TagInfo.MatlabTagName ];
                    }
                }
                else
                {
                    // Get MatlabFormattted value
                    Value = SymbolData [ TagInfo.MatlabTagName ];
                }



                // Perform InMemory data cleaning on Matlab values
                // Only: Use Formatted shape to validate before passing or we may change
                // the value accidently to conform with GuiFormat argument
                if ( Value != null )
                {
                    // Both cached and project values go through the same shape and type
                    // conversion, so the returned Value is never the raw SymbolEntry.
                    Value = ShapeConverter.MatlabStringToShape ( (Value as dynamic).MatlabFormattedValue, MyValueInfo.MyShape );
                    Value = TypeConverter.ConvertTypes ( Value as dynamic, MyValueInfo.ValueType );
                    return true;
                }
            }
            catch ( Exception ex )
            {
                ErrorHandler.Report ( "Failed to retrieve value from cache: " + TagInfo.GUIName, ex );
            }

            return false;
        }

        /// <summary>
        /// Returns an object that contains either the requested or the failsafe value specified
        /// The default failSave value is null
        /// </summary>
        public object DefaultedGetValueSync ( DataMap.DataMapItem DMI, ValueInfo VI, Project.ValueLocation Location = Project.ValueLocation.PROJECT_GLOBAL, object FailsafeValue = null )
        {
            try
            {
                // Location is not used; lookup always falls back to project globals.
                object Retval = "";

                if ( GetValueSync ( DMI, VI, out Retval, true ) )
                {
                    return Retval;
                }
            }
            catch ( Exception ex )
            {
                ErrorHandler.Report ( "Failed to find item: " + DMI.GUIName + " value in cache - code default provided", ex );
            }

            return FailsafeValue;
        }
        #endregion

        #region Serialization

        public XmlSchema GetSchema ()
        {
            return ( null );
        }

        public void ReadXml ( XmlReader reader )
        {
            reader.ReadStartElement ( "LOB" );

            // Setting Name through the property marks the object dirty and updates SheetName while
            // it is being read. The element order must match WriteXml: Name, Description, UID,
            // then the symbol data.
            Name = reader.ReadSimpleItem ( "Name" );

            Description = reader.ReadSimpleItem ( "Description" );

            UID = reader.ReadSimpleItem ( "UID" );
            
            SymbolData.ReadXml ( reader );

            reader.ReadEndElement ();
        }

        public void WriteXml ( XmlWriter writer )
        {
            // No wrapping "LOB" element is written here, although ReadXml expects one. The caller
            // must supply it.
            writer.WriteSimpleItem ( "Name", Name );

            writer.WriteSimpleItem ( "Description", Description );

            writer.WriteSimpleItem ( "UID", UID );

            SymbolData.WriteXml ( writer );
        }
        #endregion
    }
}
