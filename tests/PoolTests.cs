using System.Linq;
using Dragon.Host;
using Sellaren.Dragon;
using UnityEngine;
using Xunit;

namespace Dragon.Tests
{
    public class PoolTests : EngineTest
    {
        /// <summary>A VFX prefab: active itself but under the inactive prefab root, so it never wakes; its copies do.</summary>
        private static VFXObject Prefab(string name)
        {
            return Child(BootScene.PrefabRoot, name).AddComponent<VFXObject>();
        }

        [Fact]
        public void PooledEffectsAreLentPlayedAndReturnedAndTheGrownPoolIsTrimmed()
        {
            VFXObject spark = Prefab("Spark");
            VFXObject unregistered = Prefab("Smoke");
            var pool = Make<VFXPool>();
            Set(pool, "m_entries", new[] { new VFXPool.PoolEntry { vfxPrefab = spark, poolSize = 2 } });
            Run(3);

            Transform poolRoot = pool.transform;
            Assert.Equal(2, poolRoot.childCount);

            VFXObject first = pool.GetFromPool(spark);
            VFXObject second = pool.GetFromPool(spark);
            Assert.True(first.gameObject.activeSelf);
            Assert.False(first.IsInPool);
            Assert.NotSame(first, second);

            // A non-looping effect returns itself to the pool when its duration (1 s) runs out.
            first.Play();
            Run(70);
            Assert.False(first.gameObject.activeSelf);
            Assert.True(first.IsInPool);
            Assert.Same(poolRoot, first.transform.parent);
            Assert.False(pool.ReturnToPool(spark, first));
            Assert.Same(first, pool.GetFromPool(spark));

            // The pool is short now: it grows, and RestorePoolValues trims it back to its size.
            VFXObject third = pool.GetFromPool(spark);
            Assert.NotNull(third);
            Assert.True(pool.ReturnToPool(spark, first));
            Assert.True(pool.ReturnToPool(spark, second));
            Assert.True(pool.ReturnToPool(spark, third));
            pool.RestorePoolValues();
            Run(1);
            Assert.Equal(1, new[] { first, second, third }.Count(v => v == null));

            Assert.Null(pool.GetFromPool(unregistered));
        }
    }
}
