/*
 * Each time the view loads, its view model reloads the configuration; the command runs only once
 * subscribed.
 */
using System;

namespace Plugin.App.Wpf.Views
{
    public partial class TablesConfiguratorView
    {
        public TablesConfiguratorView()
        {
            InitializeComponent();
            Loaded += delegate { ViewModel.LoadConfigCommand.Execute().Subscribe(); };
        }
    }
}
