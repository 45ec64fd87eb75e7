using Plugin.Sdk.Wpf.Views;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
    /// <summary>
    /// Экран окна плагина: роутер и окно, в котором показано представление
    /// </summary>
    public class AppRouterScreen : ReactiveObject, IScreen
    {
        public AppRouterScreen(AppWindow view)
        {
            View = view;
        }

        public RoutingState Router { get; } = new RoutingState();

        public AppWindow View { get; }
    }
}
