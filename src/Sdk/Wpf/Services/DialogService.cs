/*
 * Runs every plug-in window on one STA thread with its own dispatcher, started on first use, and
 * blocks the calling thread while the window work runs there. Open takes a view model from the
 * Autofac scope, with a router screen bound to a new window, then resolves its view and navigates
 * the router to it. ShowDialog returns when that modal window closes. Show returns once a
 * borderless window is shown maximised on the given screen.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Views;
using ReactiveUI;
using Screen = System.Windows.Forms.Screen;

namespace Plugin.Sdk.Wpf.Services
{
    /// <summary>
    /// Окна плагина; все они живут в своём UI потоке
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// The field is static and Lazy in its default thread-safe mode, so all instances share one
        /// UI thread, started once even under concurrent first calls.
        /// </summary>
        private static readonly Lazy<Dispatcher> UiDispatcher = new Lazy<Dispatcher>(StartUiThread);

        private readonly ILifetimeScope _scope;
        private readonly ResourceService _resourceService;

        public DialogService(ILifetimeScope scope, ResourceService resourceService)
        {
            _scope = scope;
            _resourceService = resourceService;
        }

        public void ShowDialog<TViewModel>(params Parameter[] parameters) where TViewModel : class, IRoutableViewModel
        {
            Invoke(() => Open<TViewModel>(parameters).View.ShowDialog());
        }

        public TViewModel Show<TViewModel>(ProcessAttachingType attachingType, Screen screen, params Parameter[] parameters)
            where TViewModel : class, IRoutableViewModel
        {
            return Invoke(() =>
            {
                var (window, viewModel) = Open<TViewModel>(parameters);
                window.WindowStyle = WindowStyle.None;
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = screen.Bounds.Left;
                window.Top = screen.Bounds.Top;
                // The window is maximised only after its handle exists and Left and Top have put
                // it on the target screen, so it fills that screen.
                window.SourceInitialized += delegate { window.WindowState = WindowState.Maximized; };
                window.Show();
                return viewModel;
            });
        }

        public void ShowNotification(string title, string text, string buttonText)
        {
            Invoke(() => MessageWindow(title, text, buttonText).ShowDialog());
        }

        public void ShowWait(string title, string text, string cancelButtonText, Func<bool> isDone, Action onCancel, Action onDone)
        {
            // onDone or onCancel runs on the caller's thread, after the window has closed.
            var done = Invoke(() =>
            {
                var window = MessageWindow(title, text, cancelButtonText);
                // isDone is polled every three seconds.
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
                timer.Tick += async delegate
                {
                    // The timer is stopped while isDone runs on the thread pool, so checks never
                    // overlap and the window stays responsive.
                    timer.Stop();
                    // DialogResult can be set only while the dialog is open, hence the visibility
                    // checks; once the button has closed the window, the timer is not restarted.
                    if (await Task.Run(isDone) && window.IsVisible)
                    {
                        window.DialogResult = true;
                    }
                    else if (window.IsVisible)
                    {
                        timer.Start();
                    }
                };
                timer.Start();
                // Closing by the button or by the window frame leaves no true result, so that path
                // ends in onCancel.
                return window.ShowDialog() == true;
            });
            (done ? onDone : onCancel)();
        }

        private (AppWindow View, TViewModel ViewModel) Open<TViewModel>(Parameter[] parameters) where TViewModel : class, IRoutableViewModel
        {
            var window = NewWindow();
            var screen = new AppRouterScreen(window);
            // The IScreen parameter gives the view model this window's router; the caller's
            // parameters come first.
            var viewModel = _scope.Resolve<TViewModel>(parameters.Append(new TypedParameter(typeof(IScreen), screen)));
            var view = _scope.Resolve<IViewFor<TViewModel>>();
            view.ViewModel = viewModel;
            window.Content = view;
            // The navigation command runs only when subscribed; it puts the view model on the
            // router's stack.
            screen.Router.Navigate.Execute(viewModel).Subscribe();
            return (window, viewModel);
        }

        private AppWindow MessageWindow(string title, string text, string buttonText)
        {
            var window = NewWindow();
            window.Title = title;
            var button = new Button { Content = buttonText, Margin = new Thickness(0, 16, 0, 0), Padding = new Thickness(16, 6, 16, 6) };
            button.Click += delegate { window.Close(); };
            window.Content = new StackPanel
            {
                Margin = new Thickness(24),
                Children = { new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 420 }, button }
            };
            return window;
        }

        /// <summary>
        /// Тема загружается заново в UI потоке: кисти, созданные в другом потоке, окну недоступны
        /// </summary>
        private AppWindow NewWindow()
        {
            // IsDarkTheme is read again for each window, so a theme switch applies to windows
            // opened later.
            _resourceService.Load();
            return new AppWindow(_resourceService.Theme) { SizeToContent = SizeToContent.WidthAndHeight };
        }

        private static T Invoke<T>(Func<T> action) => UiDispatcher.Value.Invoke(action);

        private static void Invoke(Action action) => UiDispatcher.Value.Invoke(action);

        private static Dispatcher StartUiThread()
        {
            var ready = new TaskCompletionSource<Dispatcher>();
            var thread = new Thread(() =>
            {
                // ReactiveUI's main-thread scheduler is pointed at this dispatcher, so its UI work
                // lands on the plug-in's thread rather than the host's.
                RxApp.MainThreadScheduler = new DispatcherScheduler(Dispatcher.CurrentDispatcher);
                ready.SetResult(Dispatcher.CurrentDispatcher);
                // Runs the message loop; the thread is a background thread, so it does not keep
                // the process alive.
                Dispatcher.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Blocks until the new thread has published its dispatcher.
            return ready.Task.Result;
        }
    }
}
