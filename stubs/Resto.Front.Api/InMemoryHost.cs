// Stand-in for iiko Front itself (the host program): keeps a terminal group, payment types, users and the plug-in's
// registrations in memory and hands its operations to plug-ins through PluginContext.Operations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    public class InMemoryHost : IOperationService, ITerminalsGroup
    {
        private readonly string _configsDirectory;

        public InMemoryHost(string configsDirectory)
        {
            _configsDirectory = configsDirectory;
            PluginContext.Operations = this;
        }

        public List<RestaurantSection> Sections { get; } = new List<RestaurantSection>();
        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();
        public List<User> Users { get; } = new List<User>();
        public Dictionary<string, IPaymentProcessor> PaymentSystems { get; } = new Dictionary<string, IPaymentProcessor>();
        public Dictionary<string, Action<IViewManager>> PluginMenu { get; } = new Dictionary<string, Action<IViewManager>>();

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;

        public string GetPaymentSystemKey(IPaymentType paymentType)
        {
            var key = ((PaymentType)paymentType).PaymentSystemKey;
            return key != null && PaymentSystems.ContainsKey(key) ? key : null;
        }

        public ICredentials AuthenticateByPin(string pin) =>
            Users.FirstOrDefault(user => user.Pin == pin) ?? throw new AuthenticationException("Неверный пин код");

        public ITerminalsGroup GetHostTerminalsGroup() => this;

        public IReadOnlyList<IRestaurantSection> GetTerminalsGroupRestaurantSections(ITerminalsGroup terminalsGroup) => Sections;

        public string GetConfigsDirectoryPath() => _configsDirectory;

        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor)
        {
            PaymentSystems.Add(paymentProcessor.PaymentSystemKey, paymentProcessor);
            return new Registration(() => PaymentSystems.Remove(paymentProcessor.PaymentSystemKey));
        }

        public IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback)
        {
            PluginMenu.Add(caption, callback);
            return new Registration(() => PluginMenu.Remove(caption));
        }

        private sealed class Registration : IDisposable
        {
            private readonly Action _undo;

            public Registration(Action undo) => _undo = undo;

            public void Dispose() => _undo();
        }
    }

    public class RestaurantSection : IRestaurantSection
    {
        public RestaurantSection(string name, params int[] tableNumbers)
        {
            Name = name;
            Tables = tableNumbers.Select(number => new Table { Number = number, Name = $"Стол {number}", RestaurantSection = this }).ToList();
        }

        public string Name { get; }
        public IReadOnlyList<ITable> Tables { get; }
    }

    public class Table : ITable
    {
        /// <summary>
        /// A new id is made on each run, whereas tables in iiko Front keep theirs, so settings
        /// stored by table id match nothing after a restart here.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; set; }
        public string Name { get; set; }
        public IRestaurantSection RestaurantSection { get; set; }
    }

    public class PaymentType : IPaymentType
    {
        public string Name { get; set; }
        /// <summary>Ключ платёжной системы, к которой привязан тип оплаты</summary>
        public string PaymentSystemKey { get; set; }
    }

    public class User : ICredentials, IUser
    {
        public string Pin { get; set; }
        public bool IsAdmin { get; set; }
        IUser ICredentials.User => this;
    }

    public class PaymentDataContext : IPaymentDataContext
    {
        private object _rollbackData;

        public void SetRollbackData<T>(T data) => _rollbackData = data;

        public T GetRollbackData<T>() => (T)_rollbackData;
    }

    /// <summary>Экран iiko Front: на запрос пин кода отвечает пин кодом Pin (null — ввод отменён)</summary>
    public class ViewManager : IViewManager
    {
        public string Pin { get; set; }

        /// <summary>
        /// The title and dialog type are ignored: a set Pin answers any input dialog at once, where
        /// iiko Front would show the requested dialog.
        /// </summary>
        public IInputDialogResult ShowInputDialog(string title, InputDialogTypes types) =>
            Pin == null ? null : new PinCodeInputDialogResult { PinCode = Pin };
    }
}
