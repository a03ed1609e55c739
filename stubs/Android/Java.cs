// Stand-in for the Java bindings (Java.Lang) as the app calls them: plain objects, no Java VM behind them.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Class Class => new Class(GetType());

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Only sets the flag, whereas Xamarin's Dispose releases the Java peer.
        /// </summary>
        public void Dispose()
        {
            IsDisposed = true;
        }

        public override string ToString() => base.ToString();
    }

    public class Class : Object
    {
        private readonly Type type;

        public Class(Type type)
        {
            this.type = type;
        }

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            // Java getter names (getToken) map to .NET properties (Token) or methods of the same name.
            string property = name.StartsWith("get") ? name.Substring(3) : name;
            var info = type.GetProperty(property);
            if (info != null)
            {
                return new Reflect.Method(target => info.GetValue(target));
            }
            var method = type.GetMethod(name) ?? throw new MissingMethodException(type.FullName, name);
            return new Reflect.Method(target => method.Invoke(target, null));
        }
    }

    public sealed class JavaString : Object
    {
        private readonly string value;

        public JavaString(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }
}

namespace Java.Lang.Reflect
{
    public class Method : Java.Lang.Object
    {
        private readonly Func<object, object> call;

        public Method(Func<object, object> call)
        {
            this.call = call;
        }

        /// <summary>
        /// The arguments are ignored and the call gets only the target, unlike Java's
        /// Method.invoke, which passes them on.
        /// </summary>
        public Java.Lang.Object Invoke(Java.Lang.Object target, params Java.Lang.Object[] args)
        {
            object result = call(target);
            return result as Java.Lang.Object ?? (result == null ? null : new JavaString(result.ToString()));
        }
    }
}
