/*
 * Asks for a pin through the host's input dialog and says whether it belongs to an administrator.
 * A cancelled dialog, a result of another type, an unknown pin or any error while authenticating
 * all give false rather than an exception.
 */
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.Sdk.Wpf.Extensions
{
    public static class ViewManagerExtensions
    {
        /// <summary>
        /// Просит пин код и проверяет, что он принадлежит администратору
        /// </summary>
        public static bool CheckAdminPermission(this IViewManager viewManager)
        {
            if (!(viewManager.ShowInputDialog("Введите пин код администратора", InputDialogTypes.Pin) is PinCodeInputDialogResult result))
            {
                return false;
            }

            try
            {
                return PluginContext.Operations.AuthenticateByPin(result.PinCode).User.IsAdmin;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
