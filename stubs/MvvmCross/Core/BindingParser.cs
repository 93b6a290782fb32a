// Stand-in for MvvmCross's binding engine: MvxBind text parsing, source paths and the binder that joins them to target bindings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Exceptions;
using MvvmCross.Logging;

namespace MvvmCross.Binding.Binders
{
    /// <summary>One clause of an MvxBind text, e.g. "Text Task.ProjectName, Converter=DateFormat, Mode=TwoWay".</summary>
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }
        /// <summary>A dotted property path; "." is the data context itself.</summary>
        public string SourcePath { get; set; } = ".";
        public string Converter { get; set; }
        public string ConverterParameter { get; set; }
        public MvxBindingMode Mode { get; set; }
    }

    public static class MvxBindingParser
    {
        /// <summary>Clauses split on ';'; in each, the target name, the source path up to the first ',', then Key=Value options.</summary>
        public static IReadOnlyList<MvxBindingDescription> Parse(string text)
        {
            var descriptions = new List<MvxBindingDescription>();
            foreach (var clause in Split(text ?? "", ';').Where(c => c.Trim().Length > 0))
            {
                var parts = Split(clause, ',');
                var head = parts[0].Trim();
                var space = head.IndexOfAny(new[] { ' ', '\t', '\r', '\n' });
                var path = space < 0 ? "" : head.Substring(space + 1).Trim();
                var description = new MvxBindingDescription
                {
                    TargetName = space < 0 ? head : head.Substring(0, space),
                    SourcePath = path.Length == 0 ? "." : path
                };
                foreach (var part in parts.Skip(1))
                {
                    var equals = part.IndexOf('=');
                    if (equals < 0) throw new MvxException($"Bad option '{part.Trim()}' in MvxBind \"{text}\"");
                    var key = part.Substring(0, equals).Trim();
                    var value = Unquote(part.Substring(equals + 1).Trim());
                    switch (key)
                    {
                        case "Converter": description.Converter = value; break;
                        case "ConverterParameter": description.ConverterParameter = value; break;
                        case "Mode": description.Mode = Enum.Parse<MvxBindingMode>(value, true); break;
                        // Any option but these three throws here; the MvvmCross binding syntax
                        // also accepts further options such as FallbackValue and CommandParameter.
                        default: throw new MvxException($"Unknown option '{key}' in MvxBind \"{text}\"");
                    }
                }
                descriptions.Add(description);
            }
            return descriptions;
        }

        /// <summary>Splits on the separator outside '...' and "..." quotes.</summary>
        private static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            var start = 0;
            char quote = '\0';
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == separator) { parts.Add(text.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        private static string Unquote(string value) =>
            value.Length >= 2 && (value[0] == '\'' || value[0] == '"') && value[value.Length - 1] == value[0]
                ? value.Substring(1, value.Length - 2)
                : value;
    }

    /// <summary>
    /// Binds a target object to a data context from MvxBind text. The target binding comes from
    /// the registry's factories, else a public settable property of that name, else an event of
    /// that name that runs the bound command.
    /// </summary>
    public class MvxBinder
    {
        private readonly IMvxTargetBindingFactoryRegistry _registry;
        private readonly IMvxValueConverterLookup _converters;

        public MvxBinder(IMvxTargetBindingFactoryRegistry registry, IMvxValueConverterLookup converters)
        {
            _registry = registry;
            _converters = converters;
        }

        /// <summary>Makes a command parameter from an event's (sender, args); unset, the args themselves are passed.</summary>
        public Func<object, object, object> EventCommandParameter { get; set; }

        /// <summary>One binding per clause that could be bound; the others are logged and skipped.</summary>
        public IReadOnlyList<IMvxUpdateableBinding> Bind(object dataContext, object target, string bindingText) =>
            MvxBindingParser.Parse(bindingText).Select(d => Bind(dataContext, target, d)).Where(b => b != null).ToList();

        private IMvxUpdateableBinding Bind(object dataContext, object target, MvxBindingDescription description)
        {
            IMvxValueConverter converter = null;
            if (description.Converter != null && !_converters.TryFind(description.Converter, out converter))
                MvxReflection.Warn("MvxBind: no value converter named '{0}'; binding without it", description.Converter);
            if (!_registry.TryCreateBinding(target, description.TargetName, out var targetBinding))
                targetBinding = (IMvxTargetBinding)MvxPropertyTargetBinding.TryCreate(target, description.TargetName)
                                ?? MvxEventCommandTargetBinding.TryCreate(target, description.TargetName, EventCommandParameter);
            if (targetBinding == null)
            {
                MvxReflection.Warn("MvxBind: {0} has no bindable '{1}'", target.GetType().Name, description.TargetName);
                return null;
            }
            return new MvxFullBinding(description, targetBinding, converter, dataContext);
        }
    }

    /// <summary>A source path, a converter and a target binding, updated in the clause's mode.</summary>
    internal sealed class MvxFullBinding : MvxMainThreadDispatchingObject, IMvxUpdateableBinding
    {
        private readonly MvxBindingDescription _description;
        private readonly IMvxTargetBinding _target;
        private readonly IMvxValueConverter _converter;
        private readonly MvxBindingMode _mode;
        private MvxSourcePath _source;
        private object _dataContext;
        private bool _updatingTarget, _updatingSource, _disposed;

        public MvxFullBinding(MvxBindingDescription description, IMvxTargetBinding target, IMvxValueConverter converter, object dataContext)
        {
            _description = description;
            _target = target;
            _converter = converter;
            _mode = description.Mode != MvxBindingMode.Default ? description.Mode
                : target.DefaultMode != MvxBindingMode.Default ? target.DefaultMode : MvxBindingMode.OneWay;
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
                _target.ValueChanged += OnTargetChanged;
            DataContext = dataContext;
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                _source?.Dispose();
                var observe = _mode == MvxBindingMode.OneWay || _mode == MvxBindingMode.TwoWay;
                _source = new MvxSourcePath(value, _description.SourcePath, observe ? () => InvokeOnMainThread(UpdateTarget) : null);
                if (_mode != MvxBindingMode.OneWayToSource) UpdateTarget();
            }
        }

        private void UpdateTarget()
        {
            if (_disposed || _updatingSource) return;
            // An unresolvable path (a null link) gives the target its type's default, unconverted.
            Guarded(ref _updatingTarget, _description.TargetName, () => _target.SetValue(MvxReflection.Coerce(
                !_source.TryGetValue(out var value) ? null
                : _converter == null ? value
                : _converter.Convert(value, _target.TargetType, _description.ConverterParameter, CultureInfo.CurrentUICulture),
                _target.TargetType)));
        }

        private void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
        {
            if (_disposed || _updatingTarget) return;
            Guarded(ref _updatingSource, _description.SourcePath, () => _source.TrySetValue(_converter == null ? e.Value
                : _converter.ConvertBack(e.Value, _source.ValueType ?? typeof(object), _description.ConverterParameter, CultureInfo.CurrentUICulture)));
        }

        /// <summary>Runs an update with its flag raised, so the other side's echo is ignored; failures are logged.</summary>
        private static void Guarded(ref bool updating, string what, Action update)
        {
            updating = true;
            try { update(); }
            catch (Exception e) { MvxReflection.Warn("MvxBind: updating '{0}' failed: {1}", what, e); }
            finally { updating = false; }
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _source?.Dispose();
            _target.ValueChanged -= OnTargetChanged;
            _target.Dispose();
        }
    }

    /// <summary>
    /// Reads and writes a dotted property path from a root object, and reports changes along it:
    /// each INotifyPropertyChanged link is watched, and the watch moves when a link is replaced.
    /// </summary>
    internal sealed class MvxSourcePath : IDisposable
    {
        private readonly object _root;
        private readonly string[] _names;
        private readonly Action _changed;
        private readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions =
            new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();

        public MvxSourcePath(object root, string path, Action changed)
        {
            _root = root;
            // Only dotted names are understood here, so an indexed step such as Items[0], which
            // MvvmCross source paths accept, is looked up as a property of that literal name and
            // the path does not resolve.
            _names = path == "." ? Array.Empty<string>() : path.Split('.').Select(n => n.Trim()).ToArray();
            _changed = changed;
            if (_changed != null) Subscribe();
        }

        /// <summary>The declared type of the last property, when the path resolves that far.</summary>
        public Type ValueType => _names.Length == 0 ? null
            : TryGetParent(out var parent) ? MvxReflection.FindProperty(parent.GetType(), _names[_names.Length - 1])?.PropertyType : null;

        public bool TryGetValue(out object value)
        {
            value = null;
            if (_names.Length == 0) { value = _root; return true; }
            if (!TryGetParent(out var parent)) return false;
            var property = MvxReflection.FindProperty(parent.GetType(), _names[_names.Length - 1]);
            if (property?.GetMethod?.IsPublic != true) return false;
            value = property.GetValue(parent);
            return true;
        }

        public void TrySetValue(object value)
        {
            if (_names.Length == 0 || !TryGetParent(out var parent)) return;
            var property = MvxReflection.FindProperty(parent.GetType(), _names[_names.Length - 1]);
            if (property?.SetMethod?.IsPublic == true)
                property.SetValue(parent, MvxReflection.Coerce(value, property.PropertyType));
        }

        /// <summary>The object that holds the last property; false when a link is null or missing.</summary>
        private bool TryGetParent(out object parent)
        {
            parent = _root;
            for (var i = 0; i < _names.Length - 1; i++)
            {
                if (parent == null) return false;
                var property = MvxReflection.FindProperty(parent.GetType(), _names[i]);
                if (property?.GetMethod?.IsPublic != true) return false;
                parent = property.GetValue(parent);
            }
            return parent != null;
        }

        private void Subscribe()
        {
            var current = _root;
            foreach (var name in _names)
            {
                if (current == null) return;
                if (current is INotifyPropertyChanged notifier)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != name) return;
                        Unsubscribe();
                        Subscribe();
                        _changed();
                    };
                    // The handler is attached directly, so the source object holds this path and
                    // its binding alive until Dispose unsubscribes; MvvmCross source steps
                    // subscribe weakly.
                    notifier.PropertyChanged += handler;
                    _subscriptions.Add((notifier, handler));
                }
                var property = MvxReflection.FindProperty(current.GetType(), name);
                if (property?.GetMethod?.IsPublic != true) return;
                current = property.GetValue(current);
            }
        }

        private void Unsubscribe()
        {
            foreach (var (source, handler) in _subscriptions) source.PropertyChanged -= handler;
            _subscriptions.Clear();
        }

        public void Dispose() => Unsubscribe();
    }

    internal static class MvxReflection
    {
        /// <summary>The most derived public instance property of that name (a 'new' property hides the base's).</summary>
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var property = t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (property != null) return property;
            }
            return null;
        }

        public static EventInfo FindEvent(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var found = t.GetEvent(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>A handler of the event's delegate type that calls back with (sender, args).</summary>
        public static Delegate CreateHandler(EventInfo targetEvent, Action<object, object> callback)
        {
            var parameters = targetEvent.EventHandlerType.GetMethod("Invoke").GetParameters()
                .Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            Expression AsObject(ParameterExpression p) => p == null ? Expression.Constant(null) : Expression.Convert(p, typeof(object));
            var sender = parameters.Length >= 2 ? parameters[0] : null;
            var args = parameters.Length >= 1 ? parameters[parameters.Length - 1] : null;
            var body = Expression.Invoke(Expression.Constant(callback), AsObject(sender), AsObject(args));
            return Expression.Lambda(targetEvent.EventHandlerType, body, parameters).Compile();
        }

        /// <summary>Converts common values to the wanted type: anything to string, strings and numbers to bool, numbers and enums.</summary>
        public static object Coerce(object value, Type type)
        {
            if (type == null || type == typeof(object)) return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return Convert.ToString(value, CultureInfo.CurrentCulture);
            var wanted = underlying ?? type;
            if (wanted.IsEnum) return value is string name ? Enum.Parse(wanted, name, true) : Enum.ToObject(wanted, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(wanted))
                return Convert.ChangeType(value, wanted, CultureInfo.CurrentCulture);
            return value;
        }

        public static void Warn(string format, params object[] args)
        {
            var message = string.Format(format, args.Select(a => a is Exception e ? Describe(e) : a).ToArray());
            if (Mvx.IoCProvider.TryResolve<IMvxLog>(out var log)) log.Log(MvxLogLevel.Warn, "{0}", message);
            else Console.Error.WriteLine(message);
        }

        private static string Describe(Exception e) => e.GetBaseException().GetType().Name + ": " + e.GetBaseException().Message;
    }
}
