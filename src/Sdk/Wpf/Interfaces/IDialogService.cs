using System;
using System.Windows.Forms;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Interfaces
{
    public interface IDialogService
    {
        /// <summary>
        /// Открывает модальное окно с представлением модели TViewModel
        /// </summary>
        void ShowDialog<TViewModel>(params Parameter[] parameters) where TViewModel : class, IRoutableViewModel;

        /// <summary>
        /// Открывает окно на указанном экране, не дожидаясь его закрытия
        /// </summary>
        TViewModel Show<TViewModel>(ProcessAttachingType attachingType, Screen screen, params Parameter[] parameters)
            where TViewModel : class, IRoutableViewModel;

        void ShowNotification(string title, string text, string buttonText);

        /// <summary>
        /// Модальное ожидание: isDone проверяется каждые несколько секунд; по кнопке — onCancel, по готовности — onDone
        /// </summary>
        void ShowWait(string title, string text, string cancelButtonText, Func<bool> isDone, Action onCancel, Action onDone);
    }
}
