/*
 * Pairs a FunctionCategory value with a name; both are set once in the constructor, and the
 * private setters leave them read-only to callers.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class FunctionCategoryDefinition
    {
        public FunctionCategory Category { get; private set; }
        public String Name { get; private set; }

        public FunctionCategoryDefinition(FunctionCategory category, String name)
        {
            Category = category;
            Name = name;
        }
    }
}
