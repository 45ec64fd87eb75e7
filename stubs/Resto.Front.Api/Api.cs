// Stand-in for iiko Front's plug-in API (Resto.Front.Api, the host program's, not served): only what the plug-in calls,
// in iiko's namespaces. InMemoryHost.cs beside it plays the host.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>Плагин, который iiko Front создаёт при загрузке и освобождает при выгрузке</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>Через него iiko Front отдаёт плагину свои операции</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; internal set; }
    }

    public interface IOperationService
    {
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        string GetPaymentSystemKey(IPaymentType paymentType);
        /// <summary>Бросает исключение, если пользователя с таким пин кодом нет</summary>
        ICredentials AuthenticateByPin(string pin);
        ITerminalsGroup GetHostTerminalsGroup();
        IReadOnlyList<IRestaurantSection> GetTerminalsGroupRestaurantSections(ITerminalsGroup terminalsGroup);
        /// <summary>Папка, в которой плагин хранит свои настройки</summary>
        string GetConfigsDirectoryPath();
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor);
        IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback);
    }

    /// <summary>Внешняя платёжная система</summary>
    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }
        void Pay(decimal sum, IOrder order, IViewManager viewManager, IPaymentDataContext context);
        void ReturnPayment(decimal sum, Guid? orderId, IViewManager viewManager, IPaymentDataContext context);
        void EmergencyCancelPayment(decimal sum, Guid? orderId, IViewManager viewManager, IPaymentDataContext context);
    }
}

namespace Resto.Front.Api.Exceptions
{
    /// <summary>Платёжная операция не удалась; сообщение видит кассир</summary>
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message)
        {
        }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        int Number { get; }
        IReadOnlyList<ITable> Tables { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface ITerminalsGroup
    {
    }
}

namespace Resto.Front.Api.Data.Organization.Sections
{
    public interface IRestaurantSection
    {
        string Name { get; }
        IReadOnlyList<ITable> Tables { get; }
    }

    public interface ITable
    {
        Guid Id { get; }
        int Number { get; }
        string Name { get; }
        IRestaurantSection RestaurantSection { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
    }

    /// <summary>Данные, которые iiko Front хранит вместе с оплатой для её отмены</summary>
    public interface IPaymentDataContext
    {
        void SetRollbackData<T>(T data);
        T GetRollbackData<T>();
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
        IUser User { get; }
    }

    public interface IUser
    {
        bool IsAdmin { get; }
    }
}

namespace Resto.Front.Api.UI
{
    public enum InputDialogTypes
    {
        Pin
    }

    public interface IInputDialogResult
    {
    }

    public class PinCodeInputDialogResult : IInputDialogResult
    {
        public string PinCode { get; set; }
    }

    public interface IViewManager
    {
        /// <summary>Просит ввести значение; null, если ввод отменён</summary>
        IInputDialogResult ShowInputDialog(string title, InputDialogTypes types);
    }
}
