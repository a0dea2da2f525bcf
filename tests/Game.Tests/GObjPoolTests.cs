/*
 * Checks that GObjPool clones the template's Text, so each GetObj gives a distinct copy named by
 * its count and carrying the template's text. It also checks that a recycled copy is deactivated
 * and then handed back, active again, by the next GetObj.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class GObjPoolTests : TestScene
    {
        [Fact]
        public void RecycledObjectIsReusedAndCopiesPointAtThemselves()
        {
            var prefab = new GameObject("item");
            var label = new GameObject("label");
            label.transform.SetParent(prefab.transform, false);
            label.AddComponent<Text>().text = "x";
            var pool = new GObjPool<Text>(label);

            Text first = pool.GetObj();
            Text second = pool.GetObj();
            Assert.NotSame(first, second);
            // The second clone is named "2", after its count.
            Assert.Equal("2", second.gameObject.name);
            Assert.Equal("x", second.text);

            pool.Recycle(first);
            Assert.False(first.gameObject.activeSelf);
            Assert.Same(first, pool.GetObj());
            Assert.True(first.gameObject.activeSelf);
        }
    }
}
