namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    #region INameSpace interface

    /// <summary>
    /// Manages realization of an object
    /// </summary>
    public interface INameSpace
    {
        Belnevan.Client.Common.Interfaces.IObjectDefinitionManager DefinitionManager { get; }
        /// <summary>
        /// Turns a deferred reference into a formula token within this namespace.
        /// </summary>
        Prirebex.Model.Interface.FormulaToken Resolve(DeferredReference deferredReference);
        /// <summary>
        /// Gives the token a name that is unique in this namespace, dealing with clashes according
        /// to ConflictMode.
        /// </summary>
        string GetUniqueName(Prirebex.Model.Interface.FormulaToken token);
        ConflictMode ConflictMode { get; }
    }

    /// <summary>
    /// It defines how the named space should dealwith conflict token name
    /// </summary>
    public enum ConflictMode
    {
        /// <summary>
        /// Stored as numbers, so the values must stay as they are.
        /// </summary>
        Error = 0,
        Merge = 1,
        Ignore = 2
    }

    #endregion INameSpace interface
}
