// Stand-in for the Silverlight runtime, which does not run here: dependency properties and objects.
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public sealed class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
            : this(defaultValue, null)
        {
        }

        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback)
            : this(null, propertyChangedCallback)
        {
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; }

        public PropertyChangedCallback PropertyChangedCallback { get; }
    }

    public sealed class DependencyProperty
    {
        private static readonly Dictionary<(Type, string), DependencyProperty> registry = new Dictionary<(Type, string), DependencyProperty>();

        private DependencyProperty()
        {
        }

        internal PropertyMetadata Metadata { get; private set; }

        internal object DefaultValue { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            DependencyProperty property = new DependencyProperty
            {
                Metadata = typeMetadata,
                DefaultValue = typeMetadata != null && typeMetadata.DefaultValue != null ? typeMetadata.DefaultValue
                    : propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null,
            };
            lock (registry)
            {
                registry[(ownerType, name)] = property;
            }
            return property;
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        internal static DependencyProperty Find(Type type, string name)
        {
            lock (registry)
            {
                for (Type t = type; t != null; t = t.BaseType)
                {
                    if (registry.TryGetValue((t, name), out DependencyProperty property))
                    {
                        return property;
                    }
                }
            }
            return null;
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, IDisposable> bindings = new Dictionary<DependencyProperty, IDisposable>();

        protected DependencyObject()
        {
            Dispatcher = Dispatcher.ForCurrentThread();
        }

        public Dispatcher Dispatcher { get; }

        internal event PropertyChangedCallback ValueChanged;

        /// <summary>
        /// Neither reads nor writes check the calling thread here, unlike Silverlight, which throws
        /// UnauthorizedAccessException when a thread other than the object's dispatcher thread
        /// touches it.
        /// </summary>
        public object GetValue(DependencyProperty dp)
        {
            return values.TryGetValue(dp, out object value) ? value : dp.DefaultValue;
        }

        /// <summary>A local value replaces any binding of the property.</summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            ClearBinding(dp);
            SetValueCore(dp, value);
        }

        /// <summary>
        /// A value of any type is stored here, unlike Silverlight, which throws ArgumentException
        /// when the value does not fit the registered property type.
        /// </summary>
        internal void SetValueCore(DependencyProperty dp, object value)
        {
            object oldValue = GetValue(dp);
            values[dp] = value;
            if (!object.Equals(oldValue, value))
            {
                DependencyPropertyChangedEventArgs e = new DependencyPropertyChangedEventArgs(dp, oldValue, value);
                dp.Metadata?.PropertyChangedCallback?.Invoke(this, e);
                ValueChanged?.Invoke(this, e);
            }
        }

        internal void SetBindingConnection(DependencyProperty dp, IDisposable connection)
        {
            ClearBinding(dp);
            bindings.Add(dp, connection);
        }

        internal void ClearBinding(DependencyProperty dp)
        {
            if (bindings.Remove(dp, out IDisposable connection))
            {
                connection.Dispose();
            }
        }
    }
}
