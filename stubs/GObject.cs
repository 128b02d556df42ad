// Stands in for the GObject C# binding layer that src/ is written against: only the members that
// src/ calls, written from those callers, each calling libgobject-2.0 through P/Invoke.
using System;
using System.Runtime.InteropServices;

namespace GObject
{
    [StructLayout(LayoutKind.Sequential)]
    public readonly struct Type
    {
        public readonly nuint Value;

        public Type(nuint value)
        {
            Value = value;
        }

        public static explicit operator Type(nuint value) => new Type(value);
        public static explicit operator nuint(Type type) => type.Value;
    }

    public interface GTypeProvider
    {
        static abstract Type GetGType();
    }

    public interface InstanceFactory
    {
        static abstract object Create(nint handle, bool ownsHandle);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HandleAttribute<T> : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class VersionAttribute : Attribute
    {
        public string Version { get; }

        public VersionAttribute(string version)
        {
            Version = version;
        }
    }

    /// <summary>
    /// A property name and value given to g_object_new_with_properties.
    /// </summary>
    public sealed class ConstructArgument
    {
        public string Name { get; }
        public object Value { get; }

        public ConstructArgument(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    public class Object
    {
        public GObject.Internal.ObjectHandle Handle { get; }

        public Object(GObject.Internal.ObjectHandle handle)
        {
            Handle = handle;
        }
    }

    /// <summary>
    /// Reads and writes one property through g_object_get_property and g_object_set_property.
    /// </summary>
    public sealed class Property<T, TObject> where TObject : Object
    {
        public string UnmanagedName { get; }
        public string ManagedName { get; }

        public Property(string unmanagedName, string managedName)
        {
            UnmanagedName = unmanagedName;
            ManagedName = managedName;
        }

        public T Get(TObject obj)
        {
            var ptr = obj.Handle.DangerousGetHandle();
            var value = Internal.Value.ForProperty(Marshal.ReadIntPtr(ptr), UnmanagedName);
            try
            {
                Internal.Value.GetProperty(ptr, UnmanagedName, ref value);
                return (T) Internal.Value.Read(ref value, typeof(T));
            }
            finally
            {
                Internal.Value.Unset(ref value);
            }
        }

        public void Set(TObject obj, T value)
        {
            var ptr = obj.Handle.DangerousGetHandle();
            var gvalue = Internal.Value.ForProperty(Marshal.ReadIntPtr(ptr), UnmanagedName);
            try
            {
                Internal.Value.Write(ref gvalue, value);
                Internal.Value.SetProperty(ptr, UnmanagedName, ref gvalue);
            }
            finally
            {
                Internal.Value.Unset(ref gvalue);
            }
        }
    }
}

namespace GObject.Internal
{
    public static class InstanceWrapper
    {
        public static object WrapHandle<T>(nint handle, bool ownsHandle) where T : InstanceFactory
        {
            return T.Create(handle, ownsHandle);
        }
    }

    /// <summary>
    /// Holds a reference to a GObject. An owned handle sinks a floating reference when it is made
    /// and drops its reference with g_object_unref.
    /// </summary>
    public class ObjectHandle : SafeHandle
    {
        public ObjectHandle(nint handle, bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
        {
            SetHandle(handle);
            if (ownsHandle && handle != IntPtr.Zero && Object.IsFloating(handle))
                Object.RefSink(handle);
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            Object.Unref(handle);
            return true;
        }
    }

    public static class Object
    {
        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_object_is_floating")]
        public static extern bool IsFloating(nint obj);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_object_ref_sink")]
        public static extern nint RefSink(nint obj);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_object_unref")]
        public static extern void Unref(nint obj);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_type_class_ref")]
        private static extern nint TypeClassRef(nuint type);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_object_new_with_properties")]
        private static extern nint NewWithProperties(nuint type, uint nProperties, string[] names, [In] Value[] values);

        /// <summary>
        /// Creates an instance of type with the given properties set, through
        /// g_object_new_with_properties.
        /// </summary>
        public static nint NewWithProperties(GObject.Type type, GObject.ConstructArgument[] constructArguments)
        {
            var klass = TypeClassRef(type.Value);
            var names = new string[constructArguments.Length];
            var values = new Value[constructArguments.Length];
            for (var i = 0; i < constructArguments.Length; i++)
            {
                names[i] = constructArguments[i].Name;
                values[i] = Value.ForProperty(klass, names[i]);
                Value.Write(ref values[i], constructArguments[i].Value);
            }
            try
            {
                return NewWithProperties(type.Value, (uint) names.Length, names, values);
            }
            finally
            {
                for (var i = 0; i < values.Length; i++)
                    Value.Unset(ref values[i]);
            }
        }
    }

    /// <summary>
    /// GValue's layout: the type and two 64-bit data words.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Value
    {
        private nuint gType;
        private long data0;
        private long data1;

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_object_class_find_property")]
        private static extern nint FindProperty(nint klass, string name);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_init")]
        private static extern nint Init(ref Value value, nuint gType);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_unset")]
        public static extern void Unset(ref Value value);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_object_get_property")]
        public static extern void GetProperty(nint obj, string name, ref Value value);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_object_set_property")]
        public static extern void SetProperty(nint obj, string name, ref Value value);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_get_boolean")]
        private static extern bool GetBoolean(ref Value value);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_set_boolean")]
        private static extern void SetBoolean(ref Value value, bool v);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_get_uint")]
        private static extern uint GetUint(ref Value value);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_set_uint")]
        private static extern void SetUint(ref Value value, uint v);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_get_int64")]
        private static extern long GetInt64(ref Value value);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_set_int64")]
        private static extern void SetInt64(ref Value value, long v);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_get_uint64")]
        private static extern ulong GetUint64(ref Value value);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_set_uint64")]
        private static extern void SetUint64(ref Value value, ulong v);

        [DllImport("libgobject-2.0.so.0", EntryPoint = "g_value_dup_boxed")]
        private static extern nint DupBoxed(ref Value value);

        /// <summary>
        /// A value initialised to the type of the named property of the class klass.
        /// </summary>
        public static Value ForProperty(nint klass, string name)
        {
            var pspec = FindProperty(klass, name);
            if (pspec == IntPtr.Zero)
                throw new ArgumentException($"No property {name}");
            var value = new Value();
            // GParamSpec: GTypeInstance, name, flags (padded to 8), then value_type.
            Init(ref value, (nuint) Marshal.ReadIntPtr(pspec, 3 * IntPtr.Size));
            return value;
        }

        /// <summary>
        /// This stub reads only bool, uint, long and ulong directly, and Gst.Sample and
        /// Gst.Structure as owned copies from g_value_dup_boxed. For any other type it returns null
        /// when that copy is NULL and throws NotSupportedException otherwise, whereas GObject's
        /// GValue getters also cover strings, doubles, enums, flags and objects.
        /// </summary>
        public static object Read(ref Value value, System.Type type)
        {
            if (type == typeof(bool))
                return GetBoolean(ref value);
            if (type == typeof(uint))
                return GetUint(ref value);
            if (type == typeof(long))
                return GetInt64(ref value);
            if (type == typeof(ulong))
                return GetUint64(ref value);
            var boxed = DupBoxed(ref value);
            if (boxed == IntPtr.Zero)
                return null;
            if (type == typeof(Gst.Sample))
                return new Gst.Sample(new Gst.Internal.SampleOwnedHandle(boxed));
            if (type == typeof(Gst.Structure))
                return new Gst.Structure(new Gst.Internal.StructureOwnedHandle(boxed));
            throw new NotSupportedException(type.FullName);
        }

        /// <summary>
        /// This stub writes only bool, uint, long and ulong; any other value, null included, throws
        /// NotSupportedException. As a result, Property.Set and NewWithProperties accept no
        /// strings, enums or objects here, though GObject properties can hold them.
        /// </summary>
        public static void Write(ref Value value, object v)
        {
            switch (v)
            {
                case bool b: SetBoolean(ref value, b); break;
                case uint u: SetUint(ref value, u); break;
                case long l: SetInt64(ref value, l); break;
                case ulong ul: SetUint64(ref value, ul); break;
                default: throw new NotSupportedException(v?.GetType().FullName);
            }
        }
    }
}
