// Stand-in for the ReactiveUI.Fody weaver (not served here): rewrites the setter of each [Reactive]
// auto-property to IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref backingField, value, name).
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;

public class ModuleWeaver : BaseModuleWeaver
{
    public override IEnumerable<string> GetAssembliesForScanning()
    {
        yield return "ReactiveUI";
    }

    public override void Execute()
    {
        var raiseAndSet = ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions")
            .Methods.Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4));

        // Only [Reactive] properties are rewritten here; the ReactiveUI.Fody weaver also handles
        // [ObservableAsProperty], which this stub leaves untouched.
        foreach (var property in ModuleDefinition.GetTypes().SelectMany(t => t.Properties)
                     .Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == "ReactiveUI.Fody.Helpers.ReactiveAttribute")))
        {
            var type = property.DeclaringType;
            var field = type.Fields.SingleOrDefault(f => f.Name == $"<{property.Name}>k__BackingField");
            if (field == null || property.SetMethod == null)
            {
                WriteError($"[Reactive] {type.Name}.{property.Name} должно быть автосвойством с сеттером");
                continue;
            }

            var method = new GenericInstanceMethod(raiseAndSet);
            method.GenericArguments.Add(type);
            method.GenericArguments.Add(property.PropertyType);

            var body = property.SetMethod.Body;
            body.Instructions.Clear();
            var il = body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, field);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, property.Name);
            il.Emit(OpCodes.Call, method);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
        }
    }
}
