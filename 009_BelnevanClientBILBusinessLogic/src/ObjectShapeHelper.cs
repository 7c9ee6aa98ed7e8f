/*
 * Classifies a dynamic value by its runtime shape: null, scalar, one-dimensional array, or an
 * array of rank two or more, which can be further tested as a single row, a single column or a
 * full grid. The methods are independent static checks with no shared state, and IsArray combines
 * the row and column tests.
 */
using System;
namespace Belnevan.Client.BIL.BusinessLogic
{
    public class ObjectShapeHelper
    {
        #region ImplementedAs2DMatrix Behavioral Data Types

        /// <summary>
        /// Result of IsImplementedAs2DMatrix; MULTI_DIM covers every rank of 2 or more.
        /// </summary>
        public enum ImplementedAs : int
        {
            NULL_OBJECT,
            SCALAR,
            SINGLE_DIM,
            MULTI_DIM
        }

        #endregion

        #region Type Checking Methods and Decompose Methods


        public static bool IsScalar(dynamic Value)
        {
            return Value != null && Value.GetType().IsArray == false;
        }

        public static bool IsArray(dynamic Value)
        {
            return IsColumnArray(Value) || IsRowArray(Value);
        }

        public static bool IsColumnArray(dynamic Value)
        {
            if (Value == null) return false;
            if (Value.GetType().IsArray != true) return false;
            // Rank-1 arrays are never columns; IsRowArray counts them as rows instead.
            if (Value.GetType().IsArray && Value.GetType().GetArrayRank() == 1) return false;
            // A column has only index 0 in dimension 1, e.g. new int[5,1] gives upper bound 0 and
            // returns true.
            return Value.GetUpperBound(1) == 0;
        }

        public static bool IsRowArray(dynamic Value)
        {
            if (Value == null) return false;
            if (Value.GetType().IsArray != true) return false;
            if (Value.GetType().IsArray && Value.GetType().GetArrayRank() == 1) return true;
            // Here a row has only index 0 in dimension 0, e.g. int[1,5]; an int[1,1] passes both
            // this and the column test.
            return Value.GetUpperBound(0) == 0;
        }

        // IsMatrix = True when the object is a rectangular data grid.
        public static bool IsMatrix(dynamic Value)
        {
            if (Value == null) return false;
            if (Value.GetType().IsArray && Value.GetType().GetArrayRank() == 1) return false;
            // Needs at least two rows and two columns; an empty dimension has upper bound -1 and
            // fails.
            if (Value.GetType().IsArray && Value.GetUpperBound(0) > 0 && Value.GetUpperBound(1) > 0) return true;
            return false;
        }

        // Checks to see of the object is implemented as a 2-Dimentional Matrix
        public static ImplementedAs IsImplementedAs2DMatrix(dynamic Value)
        {
            if (Value == null) return ImplementedAs.NULL_OBJECT;
            if (Value.GetType().IsArray == false) return ImplementedAs.SCALAR;
            if (Value.GetType().GetArrayRank() == 1) return ImplementedAs.SINGLE_DIM;
            return ImplementedAs.MULTI_DIM;
        }

        #endregion
    }
}
