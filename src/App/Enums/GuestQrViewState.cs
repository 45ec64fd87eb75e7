namespace Plugin.App.Enums
{
    /// <summary>
    /// Состояние оплаты на гостевом экране
    /// </summary>
    public enum GuestQrViewState
    {
        /// <summary>
        /// Wait is set once the QR code is drawn; Paid and Cancel are set just before the view
        /// closes.
        /// </summary>
        Wait,
        Paid,
        Cancel
    }
}
