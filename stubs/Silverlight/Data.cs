// Stand-in for the Silverlight runtime, which does not run here: one-way data binding.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace System.Windows.Data
{
    /// <summary>
    /// The target takes Source's property of that Path and follows it: a dependency property of that
    /// name, else INotifyPropertyChanged. Without a source or such a property it takes its default.
    /// </summary>
    public class Binding
    {
        public Binding(string path)
        {
            Path = path;
        }

        public string Path { get; set; }

        /// <summary>
        /// A null Source gives the target property's default here, unlike Silverlight, where a
        /// binding without a Source reads the element's DataContext.
        /// </summary>
        public object Source { get; set; }

        internal void Connect(DependencyObject target, DependencyProperty property)
        {
            Connection connection = new Connection(target, property, Source, Path);
            target.SetBindingConnection(property, connection);
            connection.Start();
        }

        private sealed class Connection : IDisposable
        {
            private readonly DependencyObject target;
            private readonly DependencyProperty property;
            private readonly object source;
            private readonly string path;
            private readonly DependencyProperty sourceProperty;
            private bool detached;
            private Action unsubscribe;

            public Connection(DependencyObject target, DependencyProperty property, object source, string path)
            {
                this.target = target;
                this.property = property;
                this.source = source;
                this.path = path;
                if (source is DependencyObject && !string.IsNullOrEmpty(path))
                {
                    sourceProperty = DependencyProperty.Find(source.GetType(), path);
                }
            }

            public void Start()
            {
                DependencyObject sourceObject = source as DependencyObject;
                INotifyPropertyChanged notifier = source as INotifyPropertyChanged;
                if (sourceProperty != null)
                {
                    sourceObject.ValueChanged += OnSourceValueChanged;
                    unsubscribe = () => sourceObject.ValueChanged -= OnSourceValueChanged;
                }
                else if (notifier != null)
                {
                    notifier.PropertyChanged += OnSourcePropertyChanged;
                    unsubscribe = () => notifier.PropertyChanged -= OnSourcePropertyChanged;
                }
                Update();
            }

            public void Dispose()
            {
                detached = true;
                if (unsubscribe != null)
                {
                    unsubscribe();
                    unsubscribe = null;
                }
            }

            private void OnSourceValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (e.Property == sourceProperty)
                {
                    Update();
                }
            }

            private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == path)
                {
                    Update();
                }
            }

            private void Update()
            {
                if (detached)
                {
                    return;
                }
                object value = property.DefaultValue;
                if (source != null && string.IsNullOrEmpty(path))
                {
                    value = source;
                }
                else if (sourceProperty != null)
                {
                    value = ((DependencyObject)source).GetValue(sourceProperty);
                }
                else if (source != null)
                {
                    // Only a single property name is read. A dotted path such as "A.B" matches
                    // nothing and leaves the default, unlike Silverlight, which walks each step of
                    // a property path.
                    PropertyInfo info = source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .FirstOrDefault(p => p.Name == path && p.GetIndexParameters().Length == 0);
                    if (info != null)
                    {
                        value = info.GetValue(source, null);
                    }
                }
                target.SetValueCore(property, value);
            }
        }
    }
}
