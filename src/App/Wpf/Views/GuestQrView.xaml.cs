/*
 * Each time the view loads, it starts the view model's QR code command; Subscribe is what makes it
 * run.
 */
using System;

namespace Plugin.App.Wpf.Views
{
    public partial class GuestQrView
    {
        public GuestQrView()
        {
            InitializeComponent();
            Loaded += delegate { ViewModel.GenerateQrCodeCommand.Execute().Subscribe(); };
        }
    }
}
