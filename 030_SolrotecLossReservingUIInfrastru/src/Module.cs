/*
 * Prism module that, on initialisation, answers the ShowDialog command's handler query with a
 * handler that opens a window modally. The handler creates the window through a FactoryBuilder
 * delegate and makes the window of the "MainWindow" instance from the service locator its owner.
 */
using System;
using System.Windows;
using Prirebex.Model;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Prism.Commands;
using Prism.Mef.Modularity;
using Prism.Modularity;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    [ModuleExport("Solrotec.LossReserving.UI.Infrastructure.Module", typeof(Module))]
    public class Module : IModule
    {
        public void Initialize()
        {
            // Subscribes once, so the handler is added to the results each time the command's
            // handlers are queried.
            NovusCommands.ShowDialog.QueryHandlers += ShowDialog_QueryHandlers;
        }

        private void ShowDialog_QueryHandlers(object sender, QueryEventArgs<object> e)
        {
            e.Results.Add(new DelegateHandlerForTarget<Type>((type, info) =>
            {
                // Acts only when the parameter is a Type equal to the handler's target type and
                // that type derives from Window. Otherwise nothing is shown.
                if(info.TryGetParameter(out Type t) && t== type)
                {
                    if(typeof(Window).IsAssignableFrom(type))
                    {
                        Window w = FactoryBuilder.Generate<Func<Window>>(type)();
                        w.Owner = Window.GetWindow(ServiceLocator.Current.GetInstance<Window>("MainWindow"));
                        // ShowDialog blocks until the new window closes.
                        w.ShowDialog();

                    }
                }
            }));
        }

    }
}
