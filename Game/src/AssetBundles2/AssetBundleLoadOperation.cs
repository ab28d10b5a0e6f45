using System.Collections;

namespace AssetBundles2
{
    /// <summary>
    /// An operation of the asset bundle manager; a coroutine can yield it and goes on when it is
    /// done.
    /// </summary>
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        public abstract bool IsDone();
    }
}
