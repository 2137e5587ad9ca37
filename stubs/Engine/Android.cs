// Stands in for Unity's AndroidJavaClass: CallStatic runs the public static method of that name on the C#
// class whose full name is the Java class name (searched in the loaded assemblies), e.g. the Android shell
// stand-in.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        readonly Type type;

        public AndroidJavaClass(string className)
        {
            type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => { try { return a.GetType(className, false); } catch { return null; } })
                .FirstOrDefault(t => t != null)
                ?? throw new Exception("java.lang.ClassNotFoundException: " + className);
        }

        object Call(string methodName, object[] args)
        {
            args ??= new object[0];
            var m = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length)
                ?? throw new Exception($"java.lang.NoSuchMethodError: no static method {type.FullName}.{methodName} with {args.Length} argument(s)");
            try { return m.Invoke(null, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        public void CallStatic(string methodName, params object[] args) => Call(methodName, args);

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object r = Call(methodName, args);
            if (r == null) return default;
            return r is T t ? t : (T)Convert.ChangeType(r, typeof(T));
        }
    }
}
