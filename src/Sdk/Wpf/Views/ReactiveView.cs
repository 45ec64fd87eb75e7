using System.Windows.Controls;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Views
{
    /// <summary>
    /// Представление модели TViewModel; модель служит DataContext для привязок XAML
    /// </summary>
    public class ReactiveView<TViewModel> : UserControl, IViewFor<TViewModel> where TViewModel : class
    {
        public TViewModel ViewModel
        {
            get => DataContext as TViewModel;
            set => DataContext = value;
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = value as TViewModel;
        }
    }
}
