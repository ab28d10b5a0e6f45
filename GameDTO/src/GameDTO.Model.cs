using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GameDTO
{
    private static readonly Lazy<Runtime> runtime = new Lazy<Runtime>(() => new Runtime(knownTypes.OrderBy(e => e.Value).Select(e => e.Key)));

    protected override int GetKeyImpl(Type key)
    {
        int index;
        return knownTypes.TryGetValue(key, out index) ? index : -1;
    }

    protected override void Serialize(int key, object value, ProtoWriter dest)
    {
        runtime.Value.Serialize(key, value, dest);
    }

    protected override object Deserialize(int key, object value, ProtoReader source)
    {
        return runtime.Value.Deserialize(key, value, source);
    }

    private static T Read<T>(T value, ProtoReader source) where T : struct
    {
        return (T)Enum.ToObject(typeof(T), source.ReadInt32());
    }

    /// <summary>
    /// A runtime model holding the same types under the same keys, in knownTypes order. Nested
    /// messages it writes or reads go back through the writer's or reader's model (this one) by
    /// key, so each key must name the same type in both. Enums are written as plain int32 values,
    /// as Read above reads them.
    /// </summary>
    private sealed class Runtime
    {
        public readonly Action<int, object, ProtoWriter> Serialize;
        public readonly Func<int, object, ProtoReader, object> Deserialize;

        public Runtime(IEnumerable<Type> types)
        {
            RuntimeTypeModel model = TypeModel.Create();
            foreach (Type type in types)
            {
                model.Add(type, true).EnumPassthru = type.IsEnum;
            }
            Serialize = Bind<Action<int, object, ProtoWriter>>(model, "Serialize");
            Deserialize = Bind<Func<int, object, ProtoReader, object>>(model, "Deserialize");
        }

        private static T Bind<T>(RuntimeTypeModel model, string name)
        {
            Type[] parameters = typeof(T).GetMethod("Invoke").GetParameters().Select(p => p.ParameterType).ToArray();
            MethodInfo method = typeof(RuntimeTypeModel).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, parameters, null);
            return (T)(object)Delegate.CreateDelegate(typeof(T), model, method);
        }
    }
}
