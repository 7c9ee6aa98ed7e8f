/*
 * Wraps one compilation model so a view can list it with a bindable Name and a command. Running
 * the command passes the wrapped compilation to the owning create/edit view model's
 * AddCompilation. Name is copied from the model once, at construction.
 */
using System.Windows;
using System.Windows.Input;
using Prirebex.Model;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using Prism.Commands;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class AddCompilationReference
    {
        private readonly CompilationCreateEditVM target;

        public AddCompilationReference(CompilationModel comp, CompilationCreateEditVM vm)
        {
            target = vm;
            Name = comp.Name;
            Compilation = comp;
            AddCompilationCommand = new DelegateCommand<AddCompilationReference>(AddCompilation);
        }

        public string Name { get; set; }
        public CompilationModel Compilation { get; private set; }

        public ICommand AddCompilationCommand { get; private set; }

        /// <summary>
        /// The reference argument is ignored, so every call adds this instance's Compilation to
        /// target.
        /// </summary>
        public void AddCompilation(AddCompilationReference reference)
        {
            target.AddCompilation(Compilation);
        }
    }
}
