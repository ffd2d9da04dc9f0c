/*
 * Checks that delegates built through Dynamic<Tally> reach Tally's private methods by name, in
 * three shapes: a params delegate taking the target and an object array, an explicit instance
 * delegate taking the target first, and an explicit static delegate taking the method's own
 * parameters. Each test reads the call's effect back from Tally's fields.
 */
using RALNOLIO.Multitouch.Utility;
using Xunit;

namespace RALNOLIO.Multitouch.Tests
{
    public class DynamicTests
    {
        class Tally
        {
            internal int Total;
            /// <summary>
            /// Static, so that the static Note leaves a result the test can read without a returned
            /// value.
            /// </summary>
            internal static string LastNote;

            private void Add(int a, int b) { Total += a + b; }
            private void Bump() { Total++; }
            private static void Note(string text, Tally tally) { LastNote = text + tally.Total; }
        }

        [Fact]
        public void ParamsDelegate_PassesItsArgumentsToTheNonPublicMethod()
        {
            var tally = new Tally();
            ProcParams<Tally> add = Dynamic<Tally>.DynamicBase<ProcParams<Tally>>.Params.Instance.Procedure.CreateDelegate("Add");

            add(tally, new object[] { 2, 3 });

            Assert.Equal(5, tally.Total);
            // Add takes two parameters, so an array holding one argument is expected to throw
            // ParameterCountMismatchException instead of reaching Add.
            Assert.Throws<ParameterCountMismatchException>(() => add(tally, new object[] { 2 }));
        }

        [Fact]
        public void ExplicitInstanceDelegate_TakesTheTargetFirst()
        {
            var tally = new Tally();
            Proc<Tally> bump = Dynamic<Tally>.DynamicBase<Proc<Tally>>.Explicit.Instance.Procedure.CreateDelegate("Bump");

            bump(tally);
            bump(tally);

            // Two calls on the same target give 2, showing each call acts on the instance that is
            // passed in.
            Assert.Equal(2, tally.Total);
        }

        [Fact]
        public void ExplicitStaticDelegate_TakesTheMethodsOwnParameters()
        {
            var tally = new Tally { Total = 7 };
            StaticProc<Tally, string, Tally> note = Dynamic<Tally>.DynamicBase<StaticProc<Tally, string, Tally>>.Explicit.Static.Procedure.CreateDelegate("Note");

            note("total ", tally);

            // Note joins its text with the passed tally's Total of 7.
            Assert.Equal("total 7", Tally.LastNote);
        }
    }
}
