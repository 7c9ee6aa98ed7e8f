/*
 * Imports an external factors library from a source file, taking the user, comments and current
 * libraries, and returns a list of libraries.
 */
using System.Collections.Generic;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface IExternalFactorsImporter
    {
        List<ExternalFactorsLibrary> ImportExternalFactorsLibrary(string user, string sourceFileName, string comments, 
                                                        List<ExternalFactorsLibrary> currentExternalFactorsLibrary);
    }
}
