// Plays iiko Front's part and no more: an in-memory host with sections, tables, the Method payment type and the plug-in
// user; loads the plug-in, prints its menu buttons and its diagnostics. Start: mono Example.exe <configs folder>
using System;
using Autofac;
using Plugin.App;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Resto.Front.Api.Host;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var host = new InMemoryHost(args[0]);
            host.Sections.Add(new RestaurantSection("Зал", 1, 2, 3));
            host.Sections.Add(new RestaurantSection("Веранда", 10, 11));
            host.PaymentTypes.Add(new PaymentType { Name = "Method", PaymentSystemKey = "method_payment" });
            host.Users.Add(new User { Pin = new GeneralConstantsService().IikoUserPin });

            using (new MethodPlugin())
            {
                Console.WriteLine("Кнопки плагина: " + string.Join(", ", host.PluginMenu.Keys));
                foreach (var item in PluginContext.Container.Resolve<IDiagnosticService>().GetDiagnosticItems())
                {
                    Console.WriteLine($"{item.DiagnosticKey}: {(item.Success ? "пройдена" : "не пройдена")} {item.Description}");
                }
            }
        }
    }
}
