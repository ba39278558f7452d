// Stand-in for Unity's AssetBundleManager sample: the base of its load operations, yielded from coroutines until done.
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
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

        /// <summary>The scene load behind a level operation; null for other operations.</summary>
        public virtual AsyncOperation GetAsyncOp()
        {
            return null;
        }
    }
}
