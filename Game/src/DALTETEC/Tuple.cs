/*
 * A mutable pair of two values in public fields, set by the constructor.
 */
namespace DALTETEC.Core
{
    public class Tuple<T1, T2>
    {
        public T1 First;
        public T2 Second;

        public Tuple(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }
}
