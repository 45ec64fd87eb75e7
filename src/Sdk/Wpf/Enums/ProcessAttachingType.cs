namespace Plugin.Sdk.Wpf.Enums
{
    /// <summary>
    /// IndependentScreen is the only member, so it is also the default value.
    /// </summary>
    public enum ProcessAttachingType
    {
        /// <summary>
        /// Отдельное окно на весь указанный экран
        /// </summary>
        IndependentScreen
    }
}
