namespace Plugin.Sdk.Interfaces
{
    public interface IGeneralConstantsService
    {
        /// <summary>
        /// Пин код пользователя iiko, от имени которого работает плагин
        /// </summary>
        string IikoUserPin { get; }
    }
}
