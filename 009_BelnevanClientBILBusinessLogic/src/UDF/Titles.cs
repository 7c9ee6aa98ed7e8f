/*
 * Copies a sequence of title strings into a list, which the label builders combine with their
 * generated labels.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class Titles
    {
        public List<string> listOfTitles { get; private set; }

        public Titles(IEnumerable<string> listOfTitles)
        {
            this.listOfTitles = listOfTitles.ToList();
        }
    }
}
