using System;
using System.Linq;
using System.Reflection;

namespace RALNOLIO.Multitouch.Utility
{
    /// <summary>
    /// An instance method of T that returns nothing, called with its target.
    /// </summary>
    public delegate void Proc<T>(T target);

    /// <summary>
    /// A static method of T that returns nothing and takes two arguments.
    /// </summary>
    public delegate void StaticProc<T, A1, A2>(A1 arg1, A2 arg2);

    /// <summary>
    /// An instance method of T that returns nothing, called with its target and its arguments.
    /// </summary>
    public delegate void ProcParams<T>(T target, object[] args);

    /// <summary>
    /// Binds a method of T, public or not, by name to a delegate of type TDelegate.
    /// </summary>
    public static class Dynamic<T>
    {
        public static class DynamicBase<TDelegate> where TDelegate : class
        {
            /// <summary>
            /// The method takes the delegate's own parameters.
            /// </summary>
            public static class Explicit
            {
                public static class Instance
                {
                    public static class Procedure
                    {
                        /// <summary>
                        /// The delegate's first parameter is the target.
                        /// </summary>
                        public static TDelegate CreateDelegate(string methodName)
                        {
                            return Bind(methodName, BindingFlags.Instance, 1);
                        }
                    }
                }

                public static class Static
                {
                    public static class Procedure
                    {
                        public static TDelegate CreateDelegate(string methodName)
                        {
                            return Bind(methodName, BindingFlags.Static, 0);
                        }
                    }
                }

                private static TDelegate Bind(string methodName, BindingFlags kind, int skipped)
                {
                    Type[] types = typeof(TDelegate).GetMethod("Invoke").GetParameters()
                        .Skip(skipped).Select(p => p.ParameterType).ToArray();
                    MethodInfo method = typeof(T).GetMethod(methodName,
                        kind | BindingFlags.Public | BindingFlags.NonPublic, null, types, null);
                    return (TDelegate)(object)Delegate.CreateDelegate(typeof(TDelegate), method);
                }
            }

            /// <summary>
            /// The delegate is a ProcParams&lt;T&gt;; its object[] holds the method's arguments.
            /// </summary>
            public static class Params
            {
                public static class Instance
                {
                    public static class Procedure
                    {
                        public static TDelegate CreateDelegate(string methodName)
                        {
                            MethodInfo method = typeof(T).GetMethod(methodName,
                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                            int parameterCount = method.GetParameters().Length;
                            ProcParams<T> proc = delegate(T target, object[] args)
                            {
                                ParameterCountMismatchException.CheckAndThrow(typeof(T), methodName, parameterCount, args.Length);
                                method.Invoke(target, args);
                            };
                            return (TDelegate)(object)proc;
                        }
                    }
                }
            }
        }
    }
}
