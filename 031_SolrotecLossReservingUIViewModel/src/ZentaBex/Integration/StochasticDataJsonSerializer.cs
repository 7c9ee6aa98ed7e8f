using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyvaLio;
using IStochasticDataJsonSerializer = Solrotec.LossReserving.UI.ViewModel.Model.IStochasticDataJsonSerializer;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
    /// <summary>
    /// Provides a serializer that writes data out to a <see cref="JObject"/>.
    /// </summary>
    public class StochasticDataJsonSerializer : IStochasticDataJsonSerializer
    {
        private StochasticDataSerializer _serializer;

        /// <summary>
        /// Creates a new data serializer to write a data object out to a <see cref="JObject"/>.
        /// </summary>
        /// <param name="isLoading"></param>
        public StochasticDataJsonSerializer(bool isLoading)
        {
            IsLoading = isLoading;
        }

        /// <summary>
        /// Serializes out a data object to a <see cref="JObject"/>.
        /// </summary>
        /// <param name="stochasticObject">The object that is exported.</param>
        /// <returns>A <see cref="JObject"/> that contains the exported data.</returns>
        public JObject Serialize(ISpecialSerializer stochasticObject)
        {
            // A fresh writer is created on every call, so its nesting position never carries over
            // from an earlier save.
            _serializer = new StochasticDataJsonSerializerForSave(this);
            // The root is opened before the object writes its members, so every member lands
            // inside this bag. The empty name does not matter at the root because nothing encloses
            // it yet.
            _serializer.StartSerializeObject(stochasticObject, "");
            stochasticObject.Serialize(_serializer, false);
            return _serializer.EndSerializeObject("");
        }

        /// <summary>
        /// Deserializes a JSON string to a data object.
        /// </summary>
        /// <param name="stochasticObject">The object that is imported.</param>
        /// <param name="stochasticObjectSource">The <see cref="JObject"/> that contains the data to import.</param>
        public void Deserialize(ISpecialSerializer stochasticObject, JObject stochasticObjectSource)
        {
            // A null source is ignored, which leaves the target object exactly as it was.
            if (stochasticObjectSource == null) return;

            // The reader keeps its own stack of nested objects, so it is rebuilt from the given
            // source on each load.
            _serializer = new StochasticDataJsonSerializerForLoad(this, stochasticObjectSource);

            stochasticObject.Serialize(_serializer, true);
        }

        /// <summary>
        /// Specifies whether this serializer is currently deserializing.
        /// </summary>
        public bool IsLoading { get; set; }

        /// <summary>
        /// Provides a <see cref="StochasticDataSerializer"/> that serializes a data object to a <see cref="JObject"/>.
        /// </summary>
        private class StochasticDataJsonSerializerForSave : StochasticDataSerializer
        {
            private readonly IStochasticDataJsonSerializer _owner;
            private JObject _bag;

            public StochasticDataJsonSerializerForSave(IStochasticDataJsonSerializer owner)
            {
                _owner = owner;
            }

            public override void StartSerializeObject(ISpecialSerializer stochasticObject, string name = "")
            {
                var serialize = stochasticObject as IDataObjectSerializer;
                // Every nested object records its export type, or an empty string when it does not
                // implement IDataObjectSerializer.
                JObject bag = new JObject
                {
                    ["eDataObjectType"] = serialize?.GetObjectExportID().ToString() ?? ""
                };
                // When a bag is already open, the new bag is attached under the given name. That
                // makes the new bag a child of a JProperty, which EndSerializeObject relies on to
                // walk back up.
                if (_bag != null)
                    _bag[name] = bag;
                _bag = bag;
            }

            public override JObject EndSerializeObject(string name = "")
            {
                JObject lastBag = _bag;
                if (_bag != null)
                {
                    var parent = _bag.Parent as JProperty;
                    // The walk goes from the child bag to its JProperty and then to the enclosing
                    // JObject. At the root there is no parent property, so the open bag becomes
                    // null.
                    _bag = (JObject) parent?.Parent;
                }

                return lastBag;
            }

            public override bool Serialize<T>(Expression<Func<T>> expr, string abbrTag = "")
            {
                /* If a field has not been initialised, then we can skip it. */
                if (ExpressionHelper.GetInstance(expr) == null)
                    return true;

                // Null members are left out of the output entirely, so on load they keep whatever
                // value the target already has.
                T toSerialize = ExpressionHelper.GetValue(expr);
                if (toSerialize == null) return true;

                if (toSerialize is ISpecialSerializer s)
                {
                    /* Special serializable object recursive call. */
                    string name = string.IsNullOrEmpty(abbrTag) ? ExpressionHelper.GetMember(expr).Name : abbrTag;
                    StartSerializeObject(s, name);
                    s.Serialize(this, false);
                    EndSerializeObject("");
                }
                else
                {
                    /* Otherwise store it as a plain property. */
                    SaveProperty(expr, abbrTag, toSerialize);
                }

                return true;
            }

            public override bool Serialize<T>(Expression<Func<T[]>> expr, string abbrTag = "")
            {
                /* If a field has not been initialized, then we can skip it. */
                if ((ExpressionHelper.GetInstance(expr)) == null) return false;

                T[] toSerialize = ExpressionHelper.GetValue(expr);
                if (toSerialize == null) return false;

                SaveProperty(expr, abbrTag, toSerialize);
                return true;
            }

            public override bool Serialize<T>(Expression<Func<T[,]>> expr, string abbrTag = "")
            {
                /* If a field has not been initialized, then we can skip it. */
                if ((ExpressionHelper.GetInstance(expr)) == null) return false;

                T[,] toSerialize = ExpressionHelper.GetValue(expr);
                if (toSerialize == null) return false;

                SaveProperty(expr, abbrTag, toSerialize);
                return true;
            }

            public override bool AttrExists<T>(Expression<Func<T>> expr, string abbrTag = "")
            {
                return false;
            }

            /// <summary>
            /// Stores the value as JSON under its name, like a plain property.
            /// </summary>
            public override bool SerializeJson<T>(Expression<Func<T>> expr, string abbrTag = "")
            {
                if (ExpressionHelper.GetInstance(expr) == null) return true;

                T toSerialize = ExpressionHelper.GetValue(expr);
                if (toSerialize == null) return true;

                SaveProperty(expr, abbrTag, toSerialize);
                return true;
            }

            private void SaveProperty<T>(Expression<Func<T>> expr, string abbrTag, T value)
            {
                string name = string.IsNullOrEmpty(abbrTag) ? ExpressionHelper.GetMember(expr).Name : abbrTag;
                // JToken.FromObject writes plain values directly and lets Newtonsoft.Json
                // serialize arrays, including multidimensional ones as nested arrays.
                var token = JToken.FromObject(value);
                _bag[name] = token;
            }
        }

        /// <summary>
        /// Provides a <see cref="StochasticDataSerializer"/> that deserializes a data object from a <see cref="JObject"/>.
        /// </summary>
        private class StochasticDataJsonSerializerForLoad : StochasticDataSerializer
        {
            private readonly IStochasticDataJsonSerializer _owner;
            private JToken _bag;
            private readonly Stack<JToken> _bagStack;

            public StochasticDataJsonSerializerForLoad(IStochasticDataJsonSerializer owner, JObject source)
            {
                // The source sits at the bottom of the stack so that EndSerializeObject can always
                // return to it.
                _bag = source;
                _owner = owner;
                _bagStack = new Stack<JToken>();
                _bagStack.Push(_bag);
            }

            public override void StartSerializeObject(ISpecialSerializer obj, string name = "")
            {
                if (_bag == null) return;
                // When the named child is absent, an empty bag stands in for it, so member reads
                // inside the nested object find nothing and keep their current values.
                _bag = _bag[name] ?? new JObject();
                _bagStack.Push(_bag);
            }

            public override JObject EndSerializeObject(string name = "")
            {
                // This pops on every call, matching the push made by StartSerializeObject.
                _bagStack.Pop();
                if (_bagStack.Count > 0)
                    _bag = _bagStack.Peek();
                return null;
            }

            public override bool Serialize<T>(Expression<Func<T>> expr, string abbrTag = "")
            {
                /* If a field has not been initialised, then we can skip it. */
                if (ExpressionHelper.GetInstance(expr) == null) return true;

                T target = ExpressionHelper.GetValue(expr);

                // Nested objects are only filled in when the target already holds an instance. A
                // null nested member is never created from the JSON.
                if (target == null && typeof(ISpecialSerializer).IsAssignableFrom(typeof(T))) return true;

                string name = string.IsNullOrEmpty(abbrTag) ? ExpressionHelper.GetMember(expr).Name : abbrTag;

                /* Special serializable object recursive call */
                if (target is ISpecialSerializer s)
                {
                    StartSerializeObject(s, name);
                    s.Serialize(this, true);
                    EndSerializeObject("");
                }
                else
                {
                    // A key that is absent from the JSON leaves the current value in place.
                    var token = _bag[name];
                    if (token == null) return true;
                    ExpressionHelper.SetValue(expr, token.ToObject<T>());
                }

                return true;
            }

            public override bool Serialize<T>(Expression<Func<T[]>> expr, string abbrTag = "")
            {
                /* If a field has not been initialized, then we can skip it. */
                if (ExpressionHelper.GetInstance(expr) == null) return false;

                string name = string.IsNullOrEmpty(abbrTag) ? ExpressionHelper.GetMember(expr).Name : abbrTag;

                var token = _bag[name];
                if (token == null) return false;

                object value;
                // Arrays are read as string arrays and then converted element by element. Stored
                // numbers and booleans therefore go through their text form, for example 1.5
                // becomes "1.5" before parsing.
                value = ConvertStringVector<T>(token.ToObject<string[]>());

                ExpressionHelper.SetValue(expr, value);

                return true;
            }

            public override bool Serialize<T>(Expression<Func<T[,]>> expr, string abbrTag = "")
            {
                /* If a field has not been initialized, then we can skip it. */
                if (ExpressionHelper.GetInstance(expr) == null) return false;

                string name = string.IsNullOrEmpty(abbrTag) ? ExpressionHelper.GetMember(expr).Name : abbrTag;

                var token = _bag[name];
                if (token == null) return false;

                // Two-dimensional arrays are converted directly by Newtonsoft.Json from nested
                // JSON arrays.
                var value = token.ToObject<T[,]>();

                ExpressionHelper.SetValue(expr, value);

                return true;
            }

            public override bool AttrExists<T>(Expression<Func<T>> expr, string abbrTag = "")
            {
                return false;
            }

            /// <summary>
            /// Reads the value back from the JSON stored under its name; an absent key leaves the
            /// current value in place.
            /// </summary>
            public override bool SerializeJson<T>(Expression<Func<T>> expr, string abbrTag = "")
            {
                if (ExpressionHelper.GetInstance(expr) == null) return true;

                string name = string.IsNullOrEmpty(abbrTag) ? ExpressionHelper.GetMember(expr).Name : abbrTag;
                var token = _bag[name];
                if (token == null) return true;

                ExpressionHelper.SetValue(expr, token.ToObject<T>());
                return true;
            }

            private static object ConvertStringVector<T>(string[] values)
            {
                return values.Select(v => GetTypedValue<T>(v)).ToArray();
            }

            /// <summary>
            /// A type that matches no branch comes back as default(T), and so does a null string
            /// when T is DateTime.
            /// </summary>
            private static T GetTypedValue<T>(string value = null)
            {
                object o = default(T);
                var type = typeof(T);
                
                if (type == typeof(string))
                {
                    o = value;
                }
                else if (type == typeof(bool))
                {
                    o = Convert.ToBoolean(value);
                }
                else if (type == typeof(double))
                {
                    o = value.N_ToDouble();
                }
                else if (type == typeof(int))
                {
                    o = value.N_ToInt();
                } 
                else if (type.IsEnum)
                {
                    // Enum.Parse throws when the text is null or is not a member name.
                    o = Enum.Parse(typeof(T), value);
                }
                else if (type == typeof(object))
                {
                    // For object elements, "True" and "False" become booleans and "NaN" becomes
                    // double.NaN. Any other text becomes a double when it parses, and null
                    // otherwise.
                    switch (value)
                    {
                        case "True":
                            o = true;
                            break;
                        case "False":
                            o = false;
                            break;
                        case "NaN":
                            o = double.NaN;
                            break;
                    }
                    if (o == null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                    {
                        o = d;
                    }
                }
                else if (type == typeof(DateTime) && value != null)
                {
                    o = DateTime.Parse(value);
                }
                return (T) o;
            }
        }

    }

}
