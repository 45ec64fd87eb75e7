// Stand-in for ReactiveUI.Fody.Helpers (ReactiveUI.Fody is not served here): the [Reactive] marker
// that ModuleWeaver (beside this file) turns into ReactiveUI change notification.
using System;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// Свойство, сеттер которого после сборки уведомляет ReactiveUI об изменении
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
