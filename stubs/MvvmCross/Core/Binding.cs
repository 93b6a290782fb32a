// Stand-in for MvvmCross's binding engine: binding modes, contexts, target bindings and their factories, converter lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Binding.Binders;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Converters;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode { Default, TwoWay, OneWay, OneTime, OneWayToSource }
}

namespace MvvmCross.Binding.Attributes
{
    /// <summary>A bound property so marked is set to null when its binding is disposed.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MvxSetToNullAfterBindingAttribute : Attribute
    {
    }
}

namespace MvvmCross.Binding.Bindings
{
    /// <summary>A binding whose source can be re-pointed to another data context.</summary>
    public interface IMvxUpdateableBinding : IDisposable
    {
        object DataContext { get; set; }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        /// <summary>Setting it re-points every registered binding.</summary>
        object DataContext { get; set; }
        void RegisterBinding(object target, IDisposable binding);
        void ClearAllBindings();
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<IDisposable> _bindings = new List<IDisposable>();
        private object _dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            _dataContext = dataContext;
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value)) return;
                _dataContext = value;
                foreach (var binding in _bindings.OfType<IMvxUpdateableBinding>().ToArray())
                    binding.DataContext = value;
            }
        }

        /// <summary>
        /// The target argument is ignored in this stub and every binding goes into one list, so
        /// bindings can only be cleared all together; MvvmCross keeps them per target so that one
        /// target's bindings can be cleared on their own.
        /// </summary>
        public void RegisterBinding(object target, IDisposable binding) => _bindings.Add(binding);

        public void ClearAllBindings()
        {
            var bindings = _bindings.ToArray();
            _bindings.Clear();
            foreach (var binding in bindings) binding.Dispose();
        }
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>The app binds everything from its layouts and adds no bindings in code, so Apply has nothing to do.</summary>
    public class MvxFluentBindingDescriptionSet<TOwner, TSource> where TOwner : class, IMvxBindingContextOwner
    {
        public void Apply()
        {
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        /// <summary>
        /// The returned set keeps no link to the owner or its binding context, so nothing described
        /// through it is ever bound in this stub; in MvvmCross the set is tied to the owner's
        /// binding context and Apply creates the described bindings there.
        /// </summary>
        public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner owner)
            where TOwner : class, IMvxBindingContextOwner => new MvxFluentBindingDescriptionSet<TOwner, TSource>();
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        /// <summary>Raised with the new target value when the view changes it (two-way bindings).</summary>
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        protected MvxTargetBinding(object target)
        {
            Target = target;
        }

        public object Target { get; }
        public abstract Type TargetType { get; }
        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        public void SetValue(object value)
        {
            if (Target != null) SetValueImpl(Target, value);
        }

        protected abstract void SetValueImpl(object target, object value);

        protected void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }

    /// <summary>
    /// A public settable property of the target; two-way when the target has an event named
    /// after it plus "Changed" (TextChanged, CheckedChanged).
    /// </summary>
    public class MvxPropertyTargetBinding : MvxTargetBinding
    {
        private readonly PropertyInfo _property;
        private readonly EventInfo _changed;
        private readonly Delegate _handler;

        public MvxPropertyTargetBinding(object target, PropertyInfo property) : base(target)
        {
            _property = property;
            _changed = MvxReflection.FindEvent(target.GetType(), property.Name + "Changed");
            if (_changed != null && property.CanRead)
            {
                _handler = MvxReflection.CreateHandler(_changed, (sender, args) => FireValueChanged(_property.GetValue(Target)));
                _changed.AddEventHandler(target, _handler);
            }
        }

        public static MvxPropertyTargetBinding TryCreate(object target, string name)
        {
            var property = MvxReflection.FindProperty(target.GetType(), name);
            return property?.SetMethod?.IsPublic == true ? new MvxPropertyTargetBinding(target, property) : null;
        }

        public override Type TargetType => _property.PropertyType;
        public override MvxBindingMode DefaultMode => _handler != null ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            value = MvxReflection.Coerce(value, _property.PropertyType);
            // Re-setting an equal text or flag would only echo back through the Changed event.
            var valueLike = value == null || value is string || value.GetType().IsValueType;
            if (valueLike && _property.CanRead && Equals(_property.GetValue(target), value)) return;
            _property.SetValue(target, value);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_handler != null) _changed.RemoveEventHandler(Target, _handler);
                if (_property.IsDefined(typeof(Attributes.MvxSetToNullAfterBindingAttribute), true))
                    _property.SetValue(Target, null);
            }
            base.Dispose(isDisposing);
        }
    }

    /// <summary>An event of the target (Click, LongClick) that executes the bound ICommand.</summary>
    public class MvxEventCommandTargetBinding : MvxTargetBinding
    {
        private readonly EventInfo _event;
        private readonly Delegate _handler;
        private readonly Func<object, object, object> _parameter;
        private ICommand _command;

        /// <param name="parameter">Makes the command parameter from (sender, event args); null passes the event args.</param>
        public MvxEventCommandTargetBinding(object target, EventInfo targetEvent, Func<object, object, object> parameter = null) : base(target)
        {
            _event = targetEvent;
            _parameter = parameter;
            _handler = MvxReflection.CreateHandler(targetEvent, OnEvent);
            targetEvent.AddEventHandler(target, _handler);
        }

        public static MvxEventCommandTargetBinding TryCreate(object target, string name, Func<object, object, object> parameter = null)
        {
            var targetEvent = MvxReflection.FindEvent(target.GetType(), name);
            return targetEvent == null ? null : new MvxEventCommandTargetBinding(target, targetEvent, parameter);
        }

        public override Type TargetType => typeof(ICommand);

        protected override void SetValueImpl(object target, object value) => _command = value as ICommand;

        private void OnEvent(object sender, object args)
        {
            var command = _command;
            if (command == null) return;
            var parameter = _parameter != null ? _parameter(sender, args) : args;
            if (command.CanExecute(parameter)) command.Execute(parameter);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing) _event.RemoveEventHandler(Target, _handler);
            base.Dispose(isDisposing);
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactory
    {
        /// <summary>Applies to targets of this type and of its subclasses.</summary>
        Type TargetType { get; }
        string TargetName { get; }
        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public class MvxCustomBindingFactory<TTarget> : IMvxTargetBindingFactory where TTarget : class
    {
        private readonly Func<TTarget, IMvxTargetBinding> _factory;

        public MvxCustomBindingFactory(string targetName, Func<TTarget, IMvxTargetBinding> factory)
        {
            TargetName = targetName;
            _factory = factory;
        }

        public Type TargetType => typeof(TTarget);
        public string TargetName { get; }

        public IMvxTargetBinding CreateBinding(object target, string targetName) =>
            target is TTarget typed ? _factory(typed) : null;
    }

    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterFactory(IMvxTargetBindingFactory factory);
        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<(Type, string), IMvxTargetBindingFactory> _factories = new Dictionary<(Type, string), IMvxTargetBindingFactory>();

        /// <summary>A later factory for the same type and name replaces the earlier one.</summary>
        public void RegisterFactory(IMvxTargetBindingFactory factory) => _factories[(factory.TargetType, factory.TargetName)] = factory;

        /// <summary>Looks from the target's own class up through its base classes, then its interfaces.</summary>
        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            binding = null;
            if (target == null) return false;
            var types = new List<Type>();
            for (var type = target.GetType(); type != null; type = type.BaseType) types.Add(type);
            types.AddRange(target.GetType().GetInterfaces());
            foreach (var type in types)
            {
                if (_factories.TryGetValue((type, targetName), out var factory)
                    && (binding = factory.CreateBinding(target, targetName)) != null)
                    return true;
            }
            return false;
        }
    }
}

namespace MvvmCross.Converters
{
    public interface IMvxValueConverterLookup
    {
        bool TryFind(string name, out IMvxValueConverter converter);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterLookup
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public bool TryFind(string name, out IMvxValueConverter converter) => _converters.TryGetValue(name, out converter);

        public void AddOrOverwrite(string name, IMvxValueConverter converter) => _converters[name] = converter;

        /// <summary>
        /// Adds one instance of every concrete converter class with a parameterless constructor,
        /// named by its class name less "ValueConverter" (DateFormatValueConverter is "DateFormat").
        /// </summary>
        public void Fill(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes())
            {
                if (!type.IsClass || type.IsAbstract || type.ContainsGenericParameters
                    || !typeof(IMvxValueConverter).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                    continue;
                var name = type.Name.EndsWith("ValueConverter", StringComparison.Ordinal)
                    ? type.Name.Substring(0, type.Name.Length - "ValueConverter".Length)
                    : type.Name;
                AddOrOverwrite(name, (IMvxValueConverter)Activator.CreateInstance(type));
            }
        }
    }
}
