/*
 * Bundles a FunctionCategory with four strings: name, signature, description and example. All are
 * assigned only in the constructor, and the private setters keep callers from changing them
 * afterwards.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public class FunctionDefinition
    {
        public FunctionCategory Category { get; private set; }
        public String Name { get; private set; }
        public String Signature { get; private set; }
        public String Description { get; private set; }
        public String Example { get; private set; }

        /// <summary>
        /// Each argument is stored exactly as passed, with no checks, so null or empty strings show
        /// up unchanged in the properties.
        /// </summary>
        public FunctionDefinition(FunctionCategory category, String name, String signature, String description, String example)
        {
            Category = category;
            Name = name;
            Signature = signature;
            Description = description;
            Example = example;
        }
    }
}
