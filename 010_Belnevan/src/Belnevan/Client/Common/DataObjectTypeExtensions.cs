/*
 * Extension methods that turn DataObjectType and ValueShape values into display text and tell
 * which object types appear in the catalog. Global and Local both display as "Data"; other object
 * types use their enum name.
 */
using System.Linq;
using Prirebex.Model;
using Prirebex.Model.Interface;

namespace Belnevan.Client.Common
{
    public static class DataObjectTypeExtensions
    {
        public static string Description(this DataObjectType dataObjectType)
        {
            if (dataObjectType == DataObjectType.Global || dataObjectType == DataObjectType.Local)
            {
                // Base level data should be show as simply "Data"
                return "Data";
            }
            // For example Method gives "Method" and Model gives "Model".
            return dataObjectType.ToString();
        }

        /// <summary>
        /// Primary data types are the visible types from the catalog
        /// </summary>
        /// <param name="dataObjectType"></param>
        /// <returns>Indicates if DataObjectType is Primary</returns>
		public static bool IsPrimaryType(this DataObjectType dataObjectType)
        {
            // Model and any type not listed return false.
            return dataObjectType == DataObjectType.Global ||
                dataObjectType == DataObjectType.Local ||
                dataObjectType == DataObjectType.Exhibit ||
                dataObjectType == DataObjectType.Method ||
                dataObjectType == DataObjectType.Report;
        }

        public static string GetDisplayName(this ValueShape shape)
        {
            switch (shape)
            {
                case ValueShape.Triangle:
                    return "Triangle";
                case ValueShape.Column:
                    return "Column";
                case ValueShape.Row:
                    return "Row";
                case ValueShape.Matrix:
                    return "Matrix";
                case ValueShape.Scalar:
                    return "Scalar";
                default:
                    // Shapes without a case here fall back to their enum name, the same text the
                    // listed cases return for theirs.
                    return shape.ToString();
            }
        }
    }
}
