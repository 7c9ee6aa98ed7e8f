using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Belnevan.Client.BIL.BusinessLogic
{
    /// <summary>
    /// Purpose: Holds all of the info for a given entry within the symbol table.
    /// </summary>
    public class SymbolEntry
    {

        [XmlIgnore]
        private object _GUIFormattedValue;

        /// <summary>
        /// The public MatlabFormattedValue property is what gets serialized. Setting it during
        /// deserialization rebuilds the GUI value and marks the entry dirty.
        /// </summary>
        private string _MatlabFormattedValue;

        /// <summary>
        /// Not serialized, so it is null after deserialization. isDirty is also skipped and comes
        /// back false.
        /// </summary>
        [Polenter.Serialization.ExcludeFromSerialization]
        [XmlIgnore]
        public string ContainerTag { get; set; }

        /// <summary>
        /// Serialized because the shape lookup in the setters depends on it.
        /// </summary>
        public string TagID { get; set; }

        [Polenter.Serialization.ExcludeFromSerialization]
        [XmlIgnore]
        public bool isDirty { get; set; }


        private string _MatlabGeneratedSource = "";

        // Object for locking data structure during updates
        [XmlIgnore]
        private readonly object syncRoot = new object();


        
        /// <summary>
        /// Zero parameter constructor for serialization purposes
        /// </summary>
        public SymbolEntry()
        {

        }

        /// <summary>
        /// Description: Instantiates the entry and initializes the value to what was passed in.
        ///     
        /// </summary>
        public SymbolEntry(string theContainerTag, string theTagID, string theMatlabValue)
        {
            ContainerTag = theContainerTag;
            TagID = theTagID;

            _MatlabFormattedValue = theMatlabValue;
            // The constructor always parses as MULTIDIMENSIONAL, whatever the tag's default shape,
            // and leaves the entry clean.
            _GUIFormattedValue = Belnevan.Client.BIL.BusinessLogic.ShapeConverter.MatlabStringToShape(_MatlabFormattedValue, ValueShape.MULTIDIMENSIONAL, theTagID);
            isDirty = false;
        }

        public string MatlabGenerated
        {
            get
            {
                return _MatlabGeneratedSource;
            }
            set
            {
                _MatlabGeneratedSource = value;
            }
        }

        /// <summary>
        /// Description: Sets the GUI formatted value, inherently sets the Matlab Formatted value
        /// to the follow the correct tag rules for how the value is populated.  Also updates the reference
        /// to the GUI formatted value so that the value will be available.
        /// 
        /// Flow of control
        ///     SetGUIFormat 
        ///     - Take what GUI has and make it the Matlab format
        ///       - Always do this as it is the format exchanged between GUI code and Matlab codez.
        ///     SetMatlabFormat
        ///       - Take the Matlab format and calc the GUI format.
        ///     GetGUIFormat
        ///       - from datamap get the tag so that we get all the tag requirements (only live on server side), and
        ///       - Find the Shape 
        /// </summary>
        [Polenter.Serialization.ExcludeFromSerialization]
        [XmlIgnore]
        public Object GUIFormattedValue
        {
            get  
            {
                // The lock pairs with the setters, so a reader never sees one form updated and the
                // other not.
                lock (syncRoot)
                {                    
                    return _GUIFormattedValue;
                }
            }
            set 
            {
                lock (syncRoot)
                {
                    _GUIFormattedValue = value;
                    // The caller's object is turned into MATLAB text and parsed back, so the
                    // stored GUI value is the re-parsed one, not the object passed in. Both forms
                    // then follow the tag's default shape.
                    _MatlabFormattedValue = ShapeConverter.ShapeToMatlabString(_GUIFormattedValue, GetDefaultShape(TagID), TagID);
                    // Re-parsing with the same shape keeps the GUI value consistent with the
                    // MATLAB text that will be exchanged.
                    _GUIFormattedValue = ShapeConverter.MatlabStringToShape(_MatlabFormattedValue, GetDefaultShape(TagID), TagID);
                    // Marked dirty on every assignment, even when the new value equals the old
                    // one.
                    isDirty = true;
                }
            }
        }


        /// <summary>
        /// Description: Sets the Matlab formatted value, inherently sets the GUI formatted value to the
        /// follow the correct tag rules for how the value is populated.  Also updates the reference
        /// to the Matlab formatted value so that the value will be available.
        /// 
        /// Flow of control
        ///     SetMatlabFormat
        ///    - Take what user typed in console code and make it the Matlab format
        ///       - Always do this as it is the format exchanged between GUI code and Matlab code.
        ///    GetGUIFormat
        ///    - Take the Matlab format and calc the GUI format.
        /// </summary>
        public String MatlabFormattedValue
        {
            get
            {
                lock (syncRoot)
                {
                    return _MatlabFormattedValue;
                }
            }
            set
            {
                lock (syncRoot)
                {                                      
                    _MatlabFormattedValue = value;
                    // The MATLAB text is the master copy, so only the GUI form is derived here.
                    _GUIFormattedValue = ShapeConverter.MatlabStringToShape(_MatlabFormattedValue, GetDefaultShape(TagID), TagID);
                    isDirty = true;
                }
            }
        }

        /// <summary>
        /// Utility method to pull the data shape from the datamap and return the default.
        /// </summary>
        private ValueShape GetDefaultShape(string Tag)
        {
            ValueShape theShape = ValueShape.MULTIDIMENSIONAL;
            
            try
            {
                // Any failure here, such as an unknown or null tag, falls back to MULTIDIMENSIONAL
                // instead of throwing.
                theShape = DataMap.Instance.FindFromMatlabTag(Tag).DefaultMatlabShape;
            }
            catch (Exception)
            {

            }
            return theShape;
        }

        /// <summary>
        /// Description:  Returns what the value is associated with the GUISide Formatted
        /// </summary>
        public int GUIDataNumRows()
        {            
            // Reads the field without taking syncRoot, so a concurrent setter can change the value
            // between checks. A type name such as "System.Object[,]" does not contain "[]", so the
            // two array tests never overlap. A 3x4 object[,] has an upper bound of 2 in dimension
            // 0, giving 3 rows.
            if (_GUIFormattedValue == null)
                return 0;

            else if (_GUIFormattedValue.GetType().ToString().IndexOf("[]") != -1)
                return 1;

            else if (_GUIFormattedValue.GetType().ToString().IndexOf("[,]") != -1)
                return ((object[,])_GUIFormattedValue).GetUpperBound(0) + 1;
            else
                return 1;
        }

        /// <summary>
        /// Description:  Returns what the value is associated with the GUISide Formatted for number
        /// of columns.
        /// </summary>
        public int GUIDataNumCols()
        {
            // A one-dimensional array counts as one row whose column count is its length, for
            // example 5 elements give 1x5. Any non-array value counts as 1x1, and null counts as
            // 0x0.
            if(_GUIFormattedValue == null)
                return 0;

            // Jagged array
            else if (_GUIFormattedValue.GetType().ToString().IndexOf("[]") != -1)
                return ((object[])_GUIFormattedValue).GetLength(0);

            // Multi-dimensional array
            else if (_GUIFormattedValue.GetType().ToString().IndexOf("[,]") != -1)
                return ((object[,])_GUIFormattedValue).GetUpperBound(1) + 1;
            else
                return 1;
        }
    }
}
