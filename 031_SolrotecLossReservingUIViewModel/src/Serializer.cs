/*
 * Declares the contract for a serializer used both for saving and for loading. Callers pass a
 * lambda naming a member and an optional short tag. There are separate overloads for single
 * values, one-dimensional arrays and two-dimensional arrays, plus a JSON form and an attribute
 * existence check. ElementName and AttributeName hold the shared element and attribute names.
 */
using System;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel
{
    internal static class ElementName
    {
        public static readonly string DataObject = "DataObject";
        public static readonly string Segment = "Segment";
    }

    internal static class AttributeName
    {
        public static readonly string eDataObjectType = "eDataObjectType";
        public static readonly string UID = "UID";
    }

    public abstract class Serializer
    {
        public abstract bool Serialize<T>(Expression<Func<T>> expr, string abbrTag = "");
        public abstract bool SerializeJson<T>(Expression<Func<T>> expr, string abbrTag = "");
        public abstract bool Serialize<T>(Expression<Func<T[]>> expr, string abbrTag = "");
        public abstract bool Serialize<T>(Expression<Func<T[,]>> expr, string abbrTag = "");
        public abstract bool AttrExists<T>(Expression<Func<T>> expr, string abbrTag = "");
    }
}
