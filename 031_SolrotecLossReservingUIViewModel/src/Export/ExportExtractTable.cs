/*
 * Holds the tokens chosen for an extract export and saves or restores them through the project
 * serializer. Serialize runs in both directions: it handles a count and then one XML element per
 * token, named Token1, Token2 and so on. On load it clears the list and rebuilds it in the stored
 * order.
 */
using Prirebex.Model;
using Belnevan.Client.Common;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Export
{
    public class ExportExtractTable : VMBase
    {
        public ExportExtractTable()
            : base(null)
        {
            Tokens = new List<Token>();
        }

        public List<Token> Tokens { get; private set; }

        protected override eDataObjectType _ExportID
        {
            get { return eDataObjectType.ExportExtractTable; }
        }

        public override void Serialize(Serializer s, bool isLoading)
        {
            // before loading, clear out the tokens
            if (isLoading)
            {
                Tokens.Clear();
            }

            // The local is handed to the serializer through a lambda, so on load the stored count
            // can be assigned to it; a stored 3 makes the loop read Token1 to Token3.
            int numTokens = Tokens.Count;
            s.Serialize(() => numTokens, "TokenCount");
            for (int i = 0; i < numTokens; i++)
            {
                XElement xToken = null;
                if (!isLoading)
                {
                    xToken = Tokens[i].ToXML();
                }
                s.Serialize(() => xToken, "Token" + (i + 1));
                if (isLoading)
                {
                    Token t = Token.FromXML(xToken);
                    Tokens.Add(t);
                }
            }
        }
    }
}
