/*
 * Sets up shared services in a fixed order at start-up: dispatchers first, then the object maps,
 * then the controller. On exit it disposes the controller.
 */
using System.Windows;
using AutoMapper;
using SELVEVIK.Common;
using SELVEVIK.Common.Dispatch;
using SELVEVIK.Controllers;

namespace SELVEVIK.ManagerGUI
{
    /// <summary>
    /// The program's start: the dispatchers, the object maps and the MainController, before any view is made.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            SystemServices.Dispatchers[DispatcherId.Ui] = new WpfDispatcher(Dispatcher);
            // Each of these ids gets its own ThreadDispatcher, while the UI id wraps the
            // application's Dispatcher.
            foreach (var id in new[] { DispatcherId.Logic, DispatcherId.Slicer, DispatcherId.Player, DispatcherId.PackAndGo })
            {
                SystemServices.Dispatchers[id] = new ThreadDispatcher(id);
            }

            Mapper.Initialize(cfg =>
            {
                Controllers.ModelMapper.AutoMap(cfg);
                Controls.ModelMapper.AutoMap(cfg);
            });
            // The object is not kept here; the rest of the program reaches it through
            // MainController.Instance, which MainWindow's constructor already uses.
            new MainController();
            // Runs after the set-up, so the Startup event finds the dispatchers, maps and
            // controller in place.
            base.OnStartup(e);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            MainController.Instance.Dispose();
            base.OnExit(e);
        }
    }
}
