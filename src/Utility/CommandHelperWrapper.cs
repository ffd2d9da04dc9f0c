using System;
using System.Windows.Input;
using System.Windows;
using System.Reflection;
using System.Reflection.Emit;

namespace RALNOLIO.Multitouch.Utility
{
    /// <summary>
    /// Provides wrappers for internal commanding methods
    /// </summary>
    internal static class CommandHelperWrapper
    {
        /// <summary>
        /// Initialize all internal wrappers
        /// </summary>
        static CommandHelperWrapper()
        {
            // The wrapper is built once per AppDomain, on first use of this class, before any call
            // to ExecuteCommandSource.
            InitWrappers();
        }

        /// <summary>
        /// Executes the command associated with the source
        /// </summary>
        /// <param name="commandSource">The source whose command to execute</param>
        public static void ExecuteCommandSource(ICommandSource commandSource)
        {
            // Calls WPF's internal CommandHelpers.ExecuteCommandSource, which runs a command
            // source's command the same way built-in controls do.
            s_ExecuteCommandSourceWrapper(commandSource);
        }

        // Initialize all wrapper
        private static void InitWrappers()
        {
            // Getting CommandHelpers class
            Type commandHelpersType = Assembly.GetAssembly(typeof(Application)).GetType("MS.Internal.Commands.CommandHelpers");

            // Getting internal method "ExecuteCommandSource(ICommandSource commandSource)"
            MethodInfo executeCommandSourceMethod = commandHelpersType.GetMethod(
                "ExecuteCommandSource",
                BindingFlags.NonPublic | BindingFlags.Static);

            // The dynamic method is owned by CommandHelpers and skips visibility checks (the last
            // argument is true), so it can call a non-public method; this needs reflection
            // permission.
            DynamicMethod dynamicMethod = new DynamicMethod(
                executeCommandSourceMethod.Name,
                MethodAttributes.Public | MethodAttributes.Static,
                CallingConventions.Standard,
                typeof(void),
                new Type[] { typeof(ICommandSource) },
                commandHelpersType,
                true);

            // The method declares no locals, so there is nothing to zero-initialise.
            dynamicMethod.InitLocals = false;
            DynamicEmit ilgen = new DynamicEmit(dynamicMethod);

            ilgen.LoadArgument(0);
            ilgen.Call(executeCommandSourceMethod);
            // The target already returns void, so this cast should emit nothing.
            ilgen.CastTo(executeCommandSourceMethod.ReturnType, typeof(void));
            ilgen.Return();

            s_ExecuteCommandSourceWrapper = (Proc<ICommandSource>)dynamicMethod.CreateDelegate(typeof(Proc<ICommandSource>));
        }

        private static Proc<ICommandSource> s_ExecuteCommandSourceWrapper;
    }
}
