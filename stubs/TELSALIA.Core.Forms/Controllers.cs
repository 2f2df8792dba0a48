// Stands in for the maker's TELSALIA.Core.Forms: controllers that build pages from views and view models.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using TELSALIA.Core.Forms.Classes;
using TELSALIA.Library.Interfaces;
using Xamarin.Forms;

namespace TELSALIA.Core.Forms.Controllers
{
    /// <summary>
    /// A controller's actions each build one page; its view is found through ViewEngine by the
    /// controller's name and the view's name.
    /// </summary>
    public class BaseController
    {
        private readonly List<Func<Task>> appearingActions = new List<Func<Task>>();

        public BaseController()
        {
            navigation = new ControllerNavigation(this);
        }

        public IKernel Kernel => TELSALIA.Library.App.Current.Kernel;

        /// <summary>
        /// The page built by the last action.
        /// </summary>
        public Page View { get; protected set; }

        protected ControllerNavigation navigation { get; }
        public ControllerNavigation Navigation => navigation;

        /// <summary>
        /// Builds the page of the calling action, whose name is the view's name.
        /// </summary>
        protected Page Page(object model, string title)
        {
            var action = new StackTrace().GetFrames().Select(m => m.GetMethod()).First(m => m != null && m.DeclaringType != typeof(BaseController) && typeof(BaseController).IsAssignableFrom(m.DeclaringType));
            return Page(model, action.Name, title);
        }

        protected Page Page(object model, string view, string title, string icon = null)
        {
            var controller = GetType().Name;
            if (controller.EndsWith("Controller"))
                controller = controller.Substring(0, controller.Length - "Controller".Length);

            var type = ViewEngine.Resolve(controller, view) ?? throw new InvalidOperationException($"No view {controller}/{view}");
            View = (Page)Activator.CreateInstance(type);
            View.BindingContext = model;
            View.Title = title;
            if (icon != null)
                View.IconImageSource = icon;
            View.Appearing += async (sender, e) =>
            {
                foreach (var action in appearingActions)
                    await action();
            };
            return View;
        }

        public static Page GetPage<T>(Func<T, Page> action) where T : BaseController
        {
            return action(TELSALIA.Library.App.Current.Kernel.Get<T>());
        }

        public static NavigationPage GetNavigationPage<T>(Func<T, Page> action) where T : BaseController
        {
            var page = GetPage(action);
            return new NavigationPage(page) { Title = page.Title, IconImageSource = page.IconImageSource };
        }

        /// <summary>
        /// Runs the action each time the page appears.
        /// </summary>
        protected void IfAppears(Func<Task> action)
        {
            appearingActions.Add(action);
        }

        protected void TryIfAppears(Func<Task> action)
        {
            IfAppears(() => TryOrAbort(action));
        }

        /// <summary>
        /// Shows a failure as an alert and gives the default result instead.
        /// </summary>
        protected async Task<T> Try<T>(Func<Task<T>> action)
        {
            try
            {
                return await action();
            }
            catch (Exception e)
            {
                await DisplayAlert("Fehler", e.Message, "OK");
                return default;
            }
        }

        /// <summary>
        /// False when the action failed and its error was shown.
        /// </summary>
        protected async Task<bool> TryOrAbort(Func<Task> action)
        {
            return await Try(async () =>
            {
                await action();
                return true;
            });
        }

        public Task DisplayAlert(string title, string message, string cancel)
        {
            return View.DisplayAlert(title, message, cancel);
        }

        public Task<bool> DisplayQuery(string title, string message)
        {
            return View.DisplayAlert(title, message, "Ja", "Nein");
        }

        /// <summary>
        /// The index of the chosen button, -1 for cancel.
        /// </summary>
        public async Task<int> DisplayActionSheetChosen(string title, string cancel, string[] buttons)
        {
            var chosen = await View.DisplayActionSheet(title, cancel, null, buttons);
            return Array.IndexOf(buttons, chosen);
        }

        public class ControllerNavigation
        {
            private readonly BaseController controller;

            public ControllerNavigation(BaseController controller)
            {
                this.controller = controller;
            }

            /// <summary>
            /// Pushes the page of another controller's action over this controller's page.
            /// </summary>
            public Task NavigateTo<T>(Func<T, Page> action) where T : BaseController
            {
                return controller.View.Navigation.PushAsync(GetPage(action));
            }

            public Task<Page> PopAsync()
            {
                return controller.View.Navigation.PopAsync();
            }
        }
    }
}
