namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Tests change the expected pin through METHOD_IIKO_USER_PIN.
    /// </summary>
    public interface IGeneralConstantsService
    {
        /// <summary>
        /// Пин код пользователя iiko, от имени которого работает плагин (переменная среды METHOD_IIKO_USER_PIN)
        /// </summary>
        string IikoUserPin { get; }
    }
}
