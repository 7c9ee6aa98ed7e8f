/*
 * Converts values between a delimited text form (rows split on ';', cells on ',') and .NET object
 * shapes: a single object, a one-dimensional object array, or a two-dimensional object[,].
 * MatlabStringToShape parses the text into a list of row lists and picks the output by the
 * requested ValueShape. ShapeToMatlabString goes the other way: it first turns any value into the
 * same list-of-row-lists form through ConvertToListOfLists and the FromImpl helpers, then joins
 * the cells. ConvertShapeTo reshapes a value in memory using ObjectShapeHelper's scalar, row and
 * matrix tests, and the two ReDim overloads resize arrays, padding new cells with a default that
 * falls back to double.NaN. All methods are static and no state is shared between them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prirebex.Model;
using Prirebex.Model.Interface;
using System.Text;
using MathNet.Numerics;

namespace Belnevan.Client.BIL.BusinessLogic
{
    public class ShapeConverter
    {
        /// <summary>
        /// Copies a list of row lists into an object[rows, cols] array, taking the column count
        /// from the first row and filling row i from the i-th inner list in order. For example
        /// [[a,b],[c,d]] becomes a 2x2 array with results[1,0] = c. Root must hold at least one
        /// element, and every element must be a List&lt;object&gt;.
        /// </summary>
        public static object ListOfListsTo2dArray(List<object> Root)
        {
            int rows = Root.Count;
            int cols = ((List<object>)Root[0]).Count;
            int i = 0;

            object[,] results = new object[rows, cols];
            foreach (List<object> colList in Root)
            {
                for (int j = 0; j < colList.Count; j++)
                {
                    results[i, j] = colList[j];
                }
                i++;
            }
            return results;
        }




        /// <summary>
        /// Parses text by splitting on ';' into rows and each row on ',' into cells, keeping every
        /// cell as an untrimmed string with no numeric parsing. The result depends on ObjectShape:
        /// "1,2;3,4" as MATRIX gives a 2x2 object[,], "5" as XCELL_NDIM gives the string "5", and
        /// STRING returns the input text unchanged. A null Value returns null, and a shape matched
        /// by no branch also returns null.
        /// </summary>
        public static object MatlabStringToShape(string Value, ValueShape ObjectShape = ValueShape.XCELL_NDIM, string TagName = "")
        {
            if (Value == null)
            {
                return null;
            }
                
            
            List<object> Root = new List<object>();
            // String.Split always yields at least one element, so Root is never empty here, and an
            // empty Value becomes one row holding one empty string.
            string[] RootVals = Value.Split(';');
            foreach (string item in RootVals)
            {
                List<object> Temp = new List<object>();

                Temp.AddRange(item.Split(','));
                Root.Add(Temp);
            }

            //Load value
            int rowCount = Root.Count;
            // The dimensions come from the first row only, and later rows are expected to match
            // its length when they are copied into a 2D array.
            List<object> firstCol = (List<object>)Root[0];
            int colCount = firstCol.Count;


            if(rowCount == 0 || colCount == 0)
            {
                throw new Exception("Failed to convert matlab string '" + Value + "' associated with tag '" + TagName + "' to shape '" + ObjectShape.ToString() + "'. Data has invalid dimensions!");
            }
            

            // In the auto shape, one cell gives the bare string and one row gives a flat object[]
            // of its cells. Anything with more rows goes through ListOfListsTo2dArray, so "1;2"
            // becomes a 2x1 array.
            if (ObjectShape == ValueShape.XCELL_NDIM)
            {
                if (rowCount == 1 && colCount == 1)
                {
                    return firstCol[0];
                }
                else if (rowCount == 1 && colCount > 0)
                {
                    return firstCol.ToArray();
                }
                else
                {
                    return ListOfListsTo2dArray(Root);
                }
            }
            else if(ObjectShape == ValueShape.STRING)
            {
                return Value;
            }
            else if(ObjectShape == ValueShape.ROW_ARRAY)
            {
                // A single row such as "1,2,3" becomes object[] {"1","2","3"}.
                if (rowCount == 1)
                { 
                    return firstCol.ToArray();
                }
                else if (colCount == 1)
                {
                    // With one column, as in "1;2;3", each row's text from RootVals becomes one
                    // element, so the column is flattened into an array of length rowCount.
                    object[] results = new object[rowCount];
                    for (int i = 0; i < rowCount; i++)
                    {
                        results[i] = RootVals[i];
                    }
                    return results;
                }
                else
                {
                    throw new Exception("Failed to convert matlab string '" + Value + "' associated with tag '" + TagName + "' to shape '" + ObjectShape.ToString() + "'. Data cannot be converted to requested shape!");
                }
            }
            else if(ObjectShape == ValueShape.COL_ARRAY)
            {
                // One column, as in "1;2", yields a rows-by-1 object[,]. A single row instead
                // yields a flat object[] of its cells, so the return type differs between these
                // two branches.
                if(colCount == 1)
                {
                    return ListOfListsTo2dArray(Root);
                }
                else if(rowCount == 1)
                {
                    object[] results = new object[colCount];
                    for (int i = 0; i < colCount; i++)
                    {
                        results[i] = firstCol[i];
                    }
                    return results;
                }
                else
                {
                    throw new Exception("Failed to convert matlab string '" + Value + "' associated with tag '" + TagName + "' to shape '" + ObjectShape.ToString() + "'. Data cannot be converted to requested shape!");
                }
            }
            else if(ObjectShape == ValueShape.MATRIX)
            {
                // MATRIX always goes through the 2D copy, so even a single cell comes back as a
                // 1x1 array.
                return ListOfListsTo2dArray(Root);
            }

            // Reached only for ValueShape values that none of the branches above handle.
            return null;
        }



        /// <summary>
        /// Serializes a value by first flattening it into a list of row lists, then joining cells
        /// with ',' and rows with ';' according to ObjectShape, using each cell's ToString(). For
        /// example, a 2x2 object[,] {{1,2},{3,4}} as MATRIX gives "1,2;3,4". Returns null for a
        /// null input or when ConvertToListOfLists cannot classify the value, and the
        /// shape-specific branches throw when the data does not fit.
        /// </summary>
        public static string ShapeToMatlabString(dynamic Value, ValueShape ObjectShape, string ObjectName = "")
        {
            if (Value == null)
                return null; //if object is NULL return NULL


            StringBuilder psb = new StringBuilder();
            

            
            // A scalar becomes one row with one cell, a 1D enumerable becomes one row, and a 2D
            // array becomes one list per row. RootList.Count is therefore the row count, and each
            // inner list's Count is that row's column count.
            List<object> RootList = ConvertToListOfLists(Value);
            if (RootList == null)
            {
                return null;
            }

            List<object> FirstColumnList = (List<object>)RootList[0];

            switch (ObjectShape)
            {
                // The auto shape checks the row and column counts and recurses with the original
                // Value and a concrete shape, so the value is flattened again inside the recursive
                // call. For example, a 1D array {1,2} recurses as ROW_ARRAY and gives "1,2".
                case ValueShape.XCELL_NDIM:
                    if (RootList.Count == 1 && FirstColumnList.Count == 1)
                    {
                        psb.Append(FirstColumnList[0].ToString());
                    }
                    else if (RootList.Count == 1)
                    {
                        psb.Append(ShapeConverter.ShapeToMatlabString(Value, ValueShape.ROW_ARRAY,ObjectName));
                    }
                    else if (RootList.Count > 1 && FirstColumnList.Count == 1)
                    {
                        psb.Append(ShapeConverter.ShapeToMatlabString(Value, ValueShape.COL_ARRAY, ObjectName));
                    }
                    else if (RootList.Count > 1 && FirstColumnList.Count > 1)
                    {
                        psb.Append(ShapeConverter.ShapeToMatlabString(Value, ValueShape.MATRIX, ObjectName));
                    }
                    else
                    {
                        throw new Exception("Failed to auto convert object value for '" + ObjectName + "' to a matlab string.  Invalid Row/Column count");
                    }
                    break;


                case ValueShape.STRING:
                    // STRING accepts exactly one cell and writes its ToString() text, so a
                    // 1-element array serializes the same way as a scalar.
                    if (RootList.Count == 1 && FirstColumnList.Count == 1)
                    {
                        psb.Append(FirstColumnList[0].ToString());
                    }
                    else
                    {
                        throw new Exception("Failed to  convert object value for '" + ObjectName + "' to a matlab scalar string.  The provided value contains multiple values.");
                    }
                    break;

                case ValueShape.ROW_ARRAY:
                    // Only a single row is accepted; its cells are joined with ',' with no
                    // trailing separator, so {1,2,3} gives "1,2,3".
                    if (RootList.Count == 1)
                    {
                        for (int i = 0; i < FirstColumnList.Count; i++)
                        {
                            object item = FirstColumnList[i];
                            psb.Append(item.ToString());
                            if (i != FirstColumnList.Count - 1)
                                psb.Append(",");
                        }
                    }
                    else
                    {
                        throw new Exception("Failed to  convert object value for '" + ObjectName + "' to a matlab row vector string.  The provided value contains multiple values.");
                    }
                    break;
                case ValueShape.COL_ARRAY:
                    // When the first row has one cell, as in a 3x1 array {{1},{2},{3}}, the rows
                    // are joined with ';' to give "1;2;3".
                    if(FirstColumnList.Count == 1)
                    {
                        for (int i = 0; i < RootList.Count; i++)
                        {
                            List<object> colItems = (List<object>)RootList[i];
                            for (int j = 0; j < colItems.Count; j++)
                            {
                                object item = colItems[j];

                                psb.Append(item.ToString());
                                if (j != colItems.Count - 1)
                                    psb.Append(",");
                            }
                            if (i != RootList.Count - 1)
                                psb.Append(";");
                        }
                        
                        
                    }
                    else if(RootList.Count == 1)
                    {
                        // A single row, such as a 1D array {1,2,3}, is written with ';' between
                        // cells, so it serializes as the column "1;2;3".
                        List<object> colItems = (List<object>)RootList[0];
                        for (int i = 0; i < colItems.Count; i++)
                        {
                            object item = colItems[i];
                            psb.Append(item.ToString());
                            if (i != colItems.Count - 1)
                                psb.Append(";");
                        }
                    }
                    else
                    {
                        throw new Exception("Failed to convert object value for '" + ObjectName + "' to a matlab column vectory string.  Input data contains more than one column");
                    }
                    break;

                // Rows are joined with ';' and cells with ',', with no trailing separators, so a
                // 2x3 array gives "a,b,c;d,e,f".
                case ValueShape.MATRIX:
                    //NOTE: there is no known way how to auto detect if this is really what the user wanted or not
                    for (int i = 0; i < RootList.Count; i++)
                    {
                        List<object> colItems = (List<object>)RootList[i];
                        for (int j = 0; j < colItems.Count; j++)
                        {
                            object item = colItems[j];

                            psb.Append(item.ToString());
                            if (j != colItems.Count - 1)
                                psb.Append(",");
                        }
                        if (i != RootList.Count - 1)
                            psb.Append(";");
                    }
                    break;
            }
            
            return psb.ToString();
        }


        /// <summary>
        /// Reshapes a value in memory to NewShape without going through text. ObjectShapeHelper
        /// classifies the input as a scalar, a row array, or otherwise a 2D array. Scalars wrap
        /// into a 1-element object[] or a 1x1 object[,], row arrays are copied into a 1xN or Nx1
        /// object[,], and 2D arrays with one row or one column flatten into an object[]. Shapes
        /// that cannot hold the data throw.
        /// </summary>
        public static object ConvertShapeTo(dynamic Value, ValueShape NewShape, string ObjectName = "")
        {
            
            //If incoming value is null return null
            if (Value == null)
                return null;

            //If new shape is xcell just return whatever the shape is by just returning the object
            if (NewShape == ValueShape.XCELL_NDIM)
                return Value;


            //Determine what the original shape of the value is
            bool IsScalar = (ObjectShapeHelper.IsScalar(Value));
            // IsMatrix is consulted only in the final branch, after the scalar and row tests have
            // both failed.
            bool IsRowArray = (ObjectShapeHelper.IsRowArray(Value));
            bool IsMatrix = (ObjectShapeHelper.IsMatrix(Value));


            //Instance logic
            if (IsScalar)
            {
                //Based on the new requested shape perform the conversion
                if (NewShape == ValueShape.STRING)
                {
                    return Value;
                }
                else if (NewShape == ValueShape.ROW_ARRAY)
                {
                    return new object[] { Value };
                }
                else if (NewShape == ValueShape.MATRIX || NewShape == ValueShape.COL_ARRAY)
                {
                    return new object[,] { { Value } };
                }

            }


            else if (IsRowArray)
            {
                if (NewShape == ValueShape.STRING)
                {
                    throw new Exception("Value '" + ObjectName + "' was requested as a scalar, but the input value is a vector.  A vector cannot be represented by a scalar");
                }
                else if (NewShape == ValueShape.ROW_ARRAY)
                {
                    return Value;
                }
                else if (NewShape == ValueShape.MATRIX)
                {
                    // A row array may arrive as a 1D array or as a 1xN 2D array, so the rank
                    // decides whether the length comes from dimension 0 or dimension 1.
                    // GetUpperBound returns the last index, hence the +1: a 1D array of 4 items
                    // gives cols = 3 + 1 = 4.
                    int cols = Value.GetType().GetArrayRank() == 1 ? Value.GetUpperBound(0) + 1 : Value.GetUpperBound(1) + 1; //upperbound + 1 gives cols
                    object[,] mat = new object[1, cols];

                    for (int i = 0; i < cols; i++)
                    {
                        if (Value.GetType().GetArrayRank() == 1)
                        {
                            mat[0, i] = Value[i];
                        }
                        else
                        {
                            mat[0, i] = Value[0, i];
                        }

                    }
                    return mat;
                }
                else if (NewShape == ValueShape.COL_ARRAY)
                {
                    int cols = Value.GetType().GetArrayRank() == 1 ? Value.GetUpperBound(0) + 1 : Value.GetUpperBound(1) + 1; //upperbound + 1 gives cols
                    // The length rule is the same as in the matrix case, but the items are laid
                    // down the rows, so {a,b,c} becomes a 3x1 array.
                    object[,] mat = new object[cols, 1];

                    for (int i = 0; i < cols; i++)
                    {
                        // The array rank picks the matching indexer.
                        mat[i, 0] = Value.GetType().GetArrayRank() == 1 ? Value[i] : Value[0, i];
                    }
                    
                    return mat;
                }


            }


            else
            {
                if (IsMatrix && NewShape == ValueShape.STRING)
                {
                    throw new Exception("Value '" + ObjectName + "' was requested as a scalar, but the input value is a matrix.  A matrix cannot be represented by a scalar");
                }

                else if (IsMatrix && NewShape == ValueShape.MATRIX)
                {
                    return Value;
                }


                // From here the input is read as a 2D array; a 2x1 array gives rows = 2 and cols =
                // 1.
                int rows = Value.GetUpperBound(0) + 1; //upperbound + 1 = rows
                int cols = Value.GetUpperBound(1) + 1; //upperbound + 1 = cols


                // A 1xN array flattens into an object[] of length cols. A 1x1 array also takes
                // this branch, because it is tested before the single-column case.
                if (rows == 1 && NewShape == ValueShape.ROW_ARRAY)
                {
                    object[] mat = new object[cols];
                    for (int i = 0; i < cols; i++)
                    {
                        mat[i] = Value[0, i];
                    }
                    return mat;
                }

                else if (cols == 1 && NewShape == ValueShape.ROW_ARRAY)
                {
                    // A single-column Nx1 array also flattens into an object[] when ROW_ARRAY is
                    // requested, so {{a},{b},{c}} becomes {a,b,c}.
                    object[] mat = new object[rows];

                    for (int i = 0; i < rows; i++)
                    {
                        mat[i] = Value[i, 0];
                    }
                    return mat;
                }
                else if (cols == 1 && NewShape == ValueShape.COL_ARRAY)
                {
                    return Value; //already in column shape
                }

                else if (rows > 1 && NewShape == ValueShape.ROW_ARRAY)
                {
                    // For ROW_ARRAY this is reached only when both rows and cols exceed 1, because
                    // single-row and single-column inputs returned above.
                    throw new Exception("Value '" + ObjectName + "' was requested as a row vector, but the input value is an NxM matrix.  A NxM matrix cannot be represented by a row vector");
                }
                else if (cols > 1 && NewShape == ValueShape.COL_ARRAY)
                {
                    // For COL_ARRAY this is reached whenever there is more than one column,
                    // including a 1xN array.
                    throw new Exception("Value '" + ObjectName + "' was requested as a column vector, but the input value is a NxM matrix.  A NxM matrix cannot be represented by a column vector");
                }

            }



            // Any combination not matched above falls through here, and the value is returned as
            // it came in.
            return Value;
        }



        /// <summary>
        /// Wraps one value as a single row holding a single cell, the list-of-rows form that
        /// ShapeToMatlabString expects.
        /// </summary>
        private static List<object> FromImplScalar(dynamic Value)
        {
            List<object> rootList = new List<object>();
            List<object> colList = new List<object>();
            colList.Add(Value);
            rootList.Add(colList);
            return rootList;
        }


        /// <summary>
        /// Enumerates the value into one row, so a 1D array of n items becomes one row of n cells.
        /// </summary>
        private static List<object> FromImplVector(dynamic Value)
        {
            List<object> rootList = new List<object>();
            List<object> colList = new List<object>();
            foreach (object val in ((IEnumerable)Value))
            {
                colList.Add(val);
            }
            rootList.Add(colList);
            return rootList;
        }


        /// <summary>
        /// Reads a 2D array row by row in [i, j] order; a 2x3 array yields two inner lists of three
        /// items each.
        /// </summary>
        private static List<object> FromImplMatrix(dynamic Value)
        {
            //this information should be pre-validated
            List<object> rootList = new List<object>();
            List<object> colList = null;

            int rows = Value.GetUpperBound(0) + 1; //upperbound + 1 = rows
            int cols = Value.GetUpperBound(1) + 1; //upperbound + 1 = cols

            for (int i = 0; i < rows; i++)
            {
                colList = new List<object>();
                for (int j = 0; j < cols; j++)
                {
                    colList.Add(Value[i, j]);
                }
                rootList.Add(colList);
            }

            return rootList;
        }

        /// <summary>
        /// Dispatches on ObjectShapeHelper's classification of how the value is stored. A
        /// NULL_OBJECT classification or any unlisted case gives null, which ShapeToMatlabString
        /// passes on as its own null result.
        /// </summary>
        private static List<object> ConvertToListOfLists(dynamic Value)
        {

            //determine how the object is implemented
            ObjectShapeHelper.ImplementedAs shape = ObjectShapeHelper.IsImplementedAs2DMatrix(Value);
            switch (shape)
            {

                //If null, return null
                case ObjectShapeHelper.ImplementedAs.NULL_OBJECT:
                    return null;
                    
                case ObjectShapeHelper.ImplementedAs.SCALAR:
                    return FromImplScalar(Value);

                case ObjectShapeHelper.ImplementedAs.SINGLE_DIM:
                    return FromImplVector(Value);

                case ObjectShapeHelper.ImplementedAs.MULTI_DIM:
                    return FromImplMatrix(Value);
                    
                default:
                    return null;
            }
        }




        /// <summary>
        /// Resizes a 1D array, or a 2D array with exactly one column, to NewLength. Existing items
        /// are copied and new slots are filled with DefTo, or double.NaN when DefTo is null. For
        /// example, {1,2} with NewLength 4 gives {1,2,NaN,NaN}, and a longer source is cut to
        /// NewLength. Returns false only when a 2D source has more than one column.
        /// </summary>
        public static bool ReDim(object SourceObject, int NewLength, out object ModObject, object DefTo = null)
        {
            ModObject = null;
            //this function will convert the object into either a 1d array or a 2d array with number of columns = 1
            object DefaultTo = DefTo;
            if (DefaultTo == null)
                DefaultTo = double.NaN;


            //1D ARRAY
            if (SourceObject.GetType().ToString().IndexOf("[]") != -1)
            {
                // The type-name test matches any single-dimension array type, but the cast then
                // requires the source to be an object[].
                object[] srcObj = (object[])SourceObject;
                // When NewLength is zero or negative, no array is built, ModObject stays null, and
                // the method still returns true.
                if (srcObj == null || NewLength <= 0)
                {

                }
                else
                {
                    object[] modObj = new object[NewLength];
                    for (int i = 0; i < NewLength; i++)
                    {
                        if (i < srcObj.Length)
                        {
                            modObj[i] = srcObj[i];
                        }
                        else
                        {
                            modObj[i] = DefaultTo;
                        }

                    }
                    ModObject = modObj;

                }
            }
            else if (SourceObject.GetType().ToString().IndexOf("[,]") != -1)
            {
                object[,] srcObj = (object[,])SourceObject;
                // An upper bound of 0 on dimension 1 means exactly one column; anything wider is
                // rejected.
                if (srcObj.GetUpperBound(1) != 0)
                    return false;

                // Because the source has one column, srcObj.Length equals its row count. Rows up
                // to that count are copied and later rows get DefaultTo, so a 2x1 source resized
                // to 3 gives {{a},{b},{NaN}}.
                object[,] modObj = new object[NewLength, 1];
                for (int i = 0; i < NewLength; i++)
                {
                    if (i < srcObj.Length)
                    {
                        modObj[i, 0] = srcObj[i, 0];
                    }
                    else
                    {
                        modObj[i, 0] = DefaultTo;
                    }

                }
                ModObject = modObj;
            }

            // Inputs that are neither array form also reach here, with ModObject still null.
            return true;
        }




        //resizes object into a 2d array matrix
        public static bool ReDim(object IncomingObject, int Rows, int Cols, out object ModObject, object DefTo = null)
        {
            // Builds a new Rows x Cols object[,] from a 2D source, copying cells that exist in
            // both and filling the rest with DefTo or double.NaN. For example, a 2x2 source
            // resized to 3x3 keeps its four cells and gets NaN across the new third row and
            // column. Returns false with ModObject null for a null or non-2D input, or for a
            // non-positive size.
            ModObject = null;

            if (IncomingObject == null)
                return false;

            if (IncomingObject.GetType().ToString().IndexOf("[,]") == -1)
                return false;

            object[,] srcObj = (object[,])IncomingObject;

            if (Rows <= 0 || Cols <= 0)
                return false;


            object DefaultTo = DefTo;
            if (DefaultTo == null)
                DefaultTo = double.NaN;


            object[,] modObj = new object[Rows, Cols];
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Cols; j++)
                {
                    int srcRows = srcObj.GetUpperBound(0) + 1; //upperbound + 1 gives us rows
                    int srcCols = srcObj.GetUpperBound(1) + 1; //upperbound + 1 gives us cols

                    // Target cells outside the source bounds get the default, and when shrinking,
                    // source cells beyond Rows or Cols are simply not copied.
                    if (i >= srcRows || j >= srcCols)
                    {
                        modObj[i, j] = DefaultTo;
                        continue;
                    }

                    modObj[i, j] = srcObj[i, j];
                }
            }

            ModObject = modObj;


            return true;
        }

    }
}
