using Prirebex.Model;
using Belnevan.Client.Common;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Export
{
    /// <summary>
    /// View-model tracking <see cref="Token"/>s which keeps track of 
    /// what tables across the entire project have been selected to be
    /// exported in Extact to Excel.
    /// </summary>
    public class ExportTable : VMBase
    {
        /// <summary>
        /// Simple instantiation of the class.
        /// </summary>
        public ExportTable()
            : base(null)
        {
            Tokens = new List<Token>();
        }

        /// <summary>
        /// Collection of token objects on which to export.
        /// </summary>
        public List<Token> Tokens { get; private set; }

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.ExportTable; }
        }

        /// <summary>
        /// Writes or reads the token count followed by each token as XML.
        /// </summary>
        public override void Serialize(Serializer s, bool isLoading)
        {
            // a load starts from an empty token list
            if (isLoading)
            {
                Tokens.Clear();
            }

            // On load, the list is empty at this point, so the loop runs on the count read from
            // the stored data.
            int tokenCount = Tokens.Count;
            s.Serialize(() => tokenCount, "TokenCount");
            for (int index = 0; index < tokenCount; index++)
            {
                XElement tokenElement = null;
                if (!isLoading)
                {
                    tokenElement = Tokens[index].ToXML();
                }
                // Element names are numbered from one and must match on save and load. Tokens are
                // restored in their stored order.
                s.Serialize(() => tokenElement, "Token" + (index + 1));
                if (isLoading)
                {
                    Tokens.Add(Token.FromXML(tokenElement));
                }
            }
        }
    }
}
