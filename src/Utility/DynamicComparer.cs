/*
 * Builds a comparer for T at run time from sort properties, given either directly or parsed from
 * an order-by string. Initialize binds each SortProperty to T, emits a DynamicMethod that compares
 * two instances property by property, and wraps it in the Comparison<T> delegate that Compare
 * calls. The emitted code returns the first nonzero property result, negated for descending
 * properties. With no sort properties it calls T's own CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;

namespace RALNOLIO.Multitouch.Utility
{
    public sealed class DynamicComparer<T> : IComparer<T>
    {
        private DynamicMethod method;
        private Comparison<T> comparer;

        public Comparison<T> Comparer
        {
            get { return comparer; }
        }

        public DynamicComparer(string orderBy)
        {
            Initialize(orderBy);
        }

        public DynamicComparer(SortProperty[] sortProperties)
        {
            Initialize(sortProperties);
        }

        public void Initialize(string orderBy)
        {
            Initialize(SortProperty.ParseOrderBy(orderBy));
        }

        public void Initialize(SortProperty[] sortProperties)
        {
            // Binding comes before emitting, because the emitter reads each property's ValueType
            // and IsNullable.
            SortProperty.BindSortProperties(sortProperties, typeof(T));
            DynamicMethod method = CreateDynamicCompareMethod(sortProperties);
            // Initialize can be called again, which replaces both the method and the delegate.
            this.method = method;
            this.comparer =
                (Comparison<T>)method.CreateDelegate(typeof(Comparison<T>));
        }

        public int Compare(T x, T y)
        {
            return comparer(x, y);
        }

        private static DynamicMethod CreateDynamicCompareMethod(SortProperty[] sortProperties)
        {
            // Static method owned by T that takes two T parameters and returns an int;
            // skipVisibility is false.
            DynamicMethod dm = new DynamicMethod(
                "DynamicCompare",
                MethodAttributes.Public | MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.Static,
                CallingConventions.Standard,
                typeof(int),
                new Type[] { typeof(T), typeof(T) },
                typeof(T),
                false);
            // Locals are not zero-initialized; each local here is stored before its address is
            // loaded.
            dm.InitLocals = false;
            DynamicEmit emit = new DynamicEmit(dm);
            // One local per value type, shared by every property of that type.
            Dictionary<Type, LocalBuilder> locals = new Dictionary<Type, LocalBuilder>();
            bool instanceIsValueType = typeof(T).IsValueType;

            if (sortProperties.Length > 0)
            {
                Label end = emit.DefineLabel();
                int countL = sortProperties.Length;
                foreach (SortProperty sp in sortProperties)
                {
                    Label nextSelector = emit.DefineLabel();
                    Type type = sp.ValueType;

                    // Loads the sort property's value from the first argument.
                    emit.Get(instanceIsValueType, 0, sp);
                    if (type.IsEnum)
                    {
                        emit.BoxIfNeeded(type);
                    }
                    else if (type.IsValueType)
                    {
                        // A non-nullable struct value is stored in a local and its address loaded,
                        // because CompareTo on a value type is called through a reference to it.
                        if (!sp.IsNullable)
                        {
                            LocalBuilder lb;
                            if (!locals.TryGetValue(type, out lb))
                            {
                                lb = emit.DeclareLocal(type);
                                locals.Add(type, lb);
                            }
                            int lbIndex = lb.LocalIndex;
                            emit.StoreLocal(lbIndex);
                            emit.LoadLocalAddress(lbIndex);
                        }
                    }
                    else
                    {
                        // Te pesky null is the reason for all this.
                        Label nonNull = emit.DefineLabel();
                        Label evalNextProperty = emit.DefineLabel();
                        // If the first value is null, the result is 0 when the second is also null
                        // and -1 otherwise, and both cases jump straight to the descending and
                        // chaining step; a non-null first value falls through to CompareTo.
                        emit.Duplicate();
                        emit.BranchIfNotNull(nonNull, true);
                        emit.Pop();
                        emit.Get(instanceIsValueType, 1, sp);
                        emit.BranchIfNotNull(evalNextProperty, true);
                        emit.LoadLiteral(0);
                        emit.Branch(nextSelector, countL <= 3);
                        emit.MarkLabel(evalNextProperty);
                        emit.LoadLiteral(-1);
                        emit.Branch(nextSelector, countL <= 3);
                        emit.MarkLabel(nonNull);
                    }

                    // Loads the second argument's value as the CompareTo operand; enums are boxed
                    // just as the first value was.
                    emit.Get(instanceIsValueType, 1, sp);
                    if (type.IsEnum)
                    {
                        emit.BoxIfNeeded(type);
                    }

                    if (sp.IsNullable)
                    {
                        // Nullable properties use Nullable.Compare on the underlying type, which
                        // treats null as less than any value.
                        MethodInfo m = typeof(Nullable).GetMethod("Compare");
                        m = m.MakeGenericMethod(new Type[] { type.GetGenericArguments()[0] });
                        emit.Call(m);
                    }
                    else
                    {
                        MethodInfo m = type.GetMethod("CompareTo", new Type[] { type });
                        emit.Call(m);
                    }

                    // Every path, including the null shortcuts, joins here with one int on the
                    // stack.
                    emit.MarkLabel(nextSelector);

                    // Descending reverses the sign; for example, 1 becomes -1.
                    if (sp.Descending)
                    {
                        emit.Negate();
                    }

                    // Between properties a nonzero result is returned at once, while a zero is
                    // popped and the next property decides; for example, with Name then Age, equal
                    // names give 0, so Age is compared.
                    if (--countL > 0)
                    {
                        emit.Duplicate();
                        emit.BranchIfNonZero(end, countL <= 3);
                        emit.Pop();
                    }
                }

                emit.MarkLabel(end);
            }
            else
            {
                // With no properties the instances themselves are compared through T's
                // CompareTo(T).
                emit.LoadArgument(instanceIsValueType, 0);
                emit.LoadArgument(1);
                MethodInfo m = typeof(T).GetMethod("CompareTo", new Type[] { typeof(T) });
                emit.Call(m);
            }

            emit.Return();

            return dm;
        }
    }
}
