/*
 * A mutable pair that XmlSerializer can use through the parameterless constructor. Item2 is
 * excluded from XML, so after deserialization it keeps its default and only Item1 and IsMatched
 * round-trip.
 */
namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class TupleXMLSerializable<T1, T2>
    {
        public T1 Item1 { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public T2 Item2 { get; set; }

        /// <summary>
        /// Every constructor starts this at true.
        /// </summary>
        public bool IsMatched { get; set; }

        public TupleXMLSerializable()
        {
            this.Item1 = default(T1);
            this.Item2 = default(T2);
            this.IsMatched = true;
        }

        public TupleXMLSerializable(System.Tuple<T1, T2> t)
        {
            this.Item1 = t.Item1;
            this.Item2 = t.Item2;
            this.IsMatched = true;
        }

        public TupleXMLSerializable(T1 item1, T2 item2)
        {
            this.Item1 = item1;
            this.Item2 = item2;
            this.IsMatched = true;
        }
    }
}
