/*
 * Checks the collection extension methods by recording what their callbacks see in one list and
 * comparing results with literal arrays. A second test pins the argument and failure cases that
 * must throw rather than be swallowed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xunit;

namespace ToolBox.Tests
{
    public class CollectionExtensionsTests
    {
        [Fact]
        public void CollectionExtensionsWork()
        {
            var seen = new List<string>();
            // The index overload passes the zero-based position, which gives a0, b1 and c2.
            new[] { "a", "b", "c" }.ForEach((s, i) => seen.Add(s + i));
            // Returning true stops the loop: items 1 and 2 run and 3 never does, so only stop1 and
            // stop2 are recorded.
            new[] { 1, 2, 3 }.ForEach((x, i) => { seen.Add("stop" + x); return x == 2; });
            // With an error handler, the exception from item 2 goes to the handler and iteration
            // continues with item 3, so the list gets each1, then the exception's type name, then
            // each3.
            new[] { 1, 2, 3 }.ForEach(x => { if (x == 2) throw new InvalidOperationException(); seen.Add("each" + x); },
                ex => seen.Add(ex.GetType().Name));
            Assert.Equal(new[] { "a0", "b1", "c2", "stop1", "stop2", "each1", "InvalidOperationException", "each3" }, seen);

            IList<int> list = new Collection<int> { 1 };
            list.AddRange(new[] { 2, 3 });
            var dict = new Dictionary<string, int>();
            dict.AddRange(new[] { new KeyValuePair<string, int>("x", 1) });
            Assert.Equal(new[] { 1, 2, 3 }, list);
            Assert.Equal(1, dict["x"]);

            // Seven items in chunks of three give two full chunks and a last chunk holding only
            // the remainder 6.
            Assert.Equal(new[] { "0,1,2", "3,4,5", "6" }, Enumerable.Range(0, 7).Partition(3).Select(p => string.Join(",", p)));
            // The first item for each key wins and keeps its order, so b1 and a2 stay, while the
            // later b3 and a4 are dropped.
            Assert.Equal(new[] { "b1", "a2" }, new[] { "b1", "a2", "b3", "a4" }.DistinctBy(s => s[0]));
            // The search begins at index 2 and reports the position in the whole array, so 5 at
            // index 1 is skipped and 7 at index 2 matches. Searching from 0 for a value above 9
            // finds nothing, which gives -1.
            Assert.Equal(2, new[] { 3, 5, 7 }.IndexOf(2, x => x > 4));
            Assert.Equal(-1, new[] { 3, 5, 7 }.IndexOf(0, x => x > 9));
            // Pop returns the first element: 1 here and 3 in the next line.
            Assert.Equal(1, list.Pop());
            Assert.Equal(3, new List<int> { 3, 4 }.Pop());
            // Chunks of two taken from 1 to 5 leave 5 alone in the last chunk.
            Assert.Equal(new[] { "1,2", "3,4", "5" }, Enumerable.Range(1, 5).TakeFromCurrentUnSafe(2).Select(c => string.Join(",", c)));
        }

        [Fact]
        public void ArgumentChecksAndUnhandledFailuresThrow()
        {
            // Pop on an empty list throws ArgumentException for both IList implementations, and on
            // a null list it throws ArgumentNullException.
            Assert.Throws<ArgumentException>(() => new List<int>().Pop());
            Assert.Throws<ArgumentException>(() => ((IList<int>)new Collection<int>()).Pop());
            Assert.Throws<ArgumentNullException>(() => ((List<int>)null).Pop());

            var handled = new List<int>();
            // Without an error handler, the exception from item 2 escapes ForEach, so only item 1
            // was handled.
            Assert.Throws<InvalidOperationException>(() => new[] { 1, 2, 3 }.ForEach(x =>
            {
                if (x == 2) throw new InvalidOperationException();
                handled.Add(x);
            }));
            Assert.Equal(new[] { 1 }, handled);
            // A key that is already in the dictionary makes AddRange throw ArgumentException
            // instead of overwriting the value.
            Assert.Throws<ArgumentException>(() => new Dictionary<int, int> { { 1, 1 } }.AddRange(new[] { new KeyValuePair<int, int>(1, 2) }));
        }
    }
}
