using System;
using System.Linq;
using System.Windows.Forms;

namespace Plugin.Sdk.Wpf.Helpers
{
    public static class ScreenHelper
    {
        /// <summary>
        /// Первый экран машины, подходящий под условие; null, если такого нет
        /// </summary>
        public static Screen GetScreen(Func<Screen, bool> predicate)
        {
            return Screen.AllScreens.FirstOrDefault(predicate);
        }
    }
}
