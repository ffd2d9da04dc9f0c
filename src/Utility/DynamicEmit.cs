using System;
using System.Reflection;
using System.Reflection.Emit;

namespace RALNOLIO.Multitouch.Utility
{
    /// <summary>
    /// Writes the IL of a DynamicMethod, one instruction per call.
    /// </summary>
    internal class DynamicEmit
    {
        private ILGenerator _il;

        public DynamicEmit(DynamicMethod method)
        {
            _il = method.GetILGenerator();
        }

        public void LoadArgument(int index)
        {
            _il.Emit(OpCodes.Ldarg, (short)index);
        }

        public void Call(MethodInfo method)
        {
            _il.Emit(method.IsVirtual ? OpCodes.Callvirt : OpCodes.Call, method);
        }

        /// <summary>
        /// Converts the value on the stack from one type to the other; the same type emits
        /// nothing, and void drops the value.
        /// </summary>
        public void CastTo(Type from, Type to)
        {
            if (from == to)
            {
                return;
            }
            if (to == typeof(void))
            {
                _il.Emit(OpCodes.Pop);
            }
            else if (from.IsValueType && !to.IsValueType)
            {
                _il.Emit(OpCodes.Box, from);
            }
            else if (!from.IsValueType && to.IsValueType)
            {
                _il.Emit(OpCodes.Unbox_Any, to);
            }
            else
            {
                _il.Emit(OpCodes.Castclass, to);
            }
        }

        public void Return()
        {
            _il.Emit(OpCodes.Ret);
        }
    }
}
