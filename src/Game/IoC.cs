/*
 * A static service container that maps a requested type to an implementation type and a singleton
 * flag, and builds objects by reflection when asked. Resolve uses the implementation's single
 * public constructor and resolves each constructor parameter through itself, recursively.
 * Singleton registrations return the first object built; other registrations build a new one on
 * every call. Registration and resolution share one lock. Registering the same type twice throws,
 * because Dictionary.Add rejects duplicate keys.
 */
using System;
using System.Collections.Generic;

public static class IoC
{
    /// <summary>
    /// Requested type → (implementation type, singleton flag); a null implementation means the
    /// requested type is built as itself.
    /// </summary>
    private static readonly Dictionary<Type, (Type, bool)> Registration = new Dictionary<Type, (Type, bool)>();
    /// <summary>
    /// Latest object built for each requested type; it is only returned again when the registration
    /// is a singleton.
    /// </summary>
    private static readonly Dictionary<Type, (object, bool)> Instances = new Dictionary<Type, (object, bool)>();
    private static readonly object[] EmptyArguments = Array.Empty<object>();
    private static readonly object SyncLock = new object();

    public static object Resolve(Type type)
    {
        lock (SyncLock)
        {
            if (!Registration.ContainsKey(type))
            {
                throw new Exception("Type not registered." + nameof(type));
            }

            if (Registration[type].Item2 && Instances.ContainsKey(type))
                return Instances[type].Item1;

            // Register<TC> stores null here, so TC is constructed directly.
            var currentType = Registration[type].Item1 ?? type;
            var ctors = currentType.GetConstructors();

            if (ctors.Length > 1)
                throw new Exception("Cannot resolve a type that has more than one constructor.");

            var ctor = ctors[0];
            var parameters = ctor.GetParameters();

            if (parameters.Length == 0)
            {
                Instances[type] = (ctor.Invoke(EmptyArguments), Registration[type].Item2);
            }
            else
            {
                var arguments = new object[parameters.Length];

                foreach (var p in parameters)
                {
                    // Arguments are placed by parameter position and resolved recursively under
                    // the same lock, which C# allows to be re-entered on one thread; e.g. ctor(A
                    // a, B b) fills arguments[0] = Resolve(A), then arguments[1] = Resolve(B).
                    arguments[p.Position] = Resolve(p.ParameterType);
                }

                Instances[type] = (ctor.Invoke(arguments), Registration[type].Item2);
            }

            return Instances[type].Item1;
        }
    }


    public static T Resolve<T>() => (T)Resolve(typeof(T));

    public static void Register<T, TC>() where TC : class, T
    {
        lock (SyncLock)
        {
            Registration.Add(typeof(T), (typeof(TC), false));
        }
    }

    public static void RegisterSingleton<T, TC>() where TC : class, T
    {
        lock (SyncLock)
        {
            Registration.Add(typeof(T), (typeof(TC), true));
        }
    }

    public static void Register<TC>(bool asSingleton = false) where TC : class
    {
        lock (SyncLock)
        {
            Registration.Add(typeof(TC), (null, asSingleton));
        }
    }
}
