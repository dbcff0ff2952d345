/*
 * Covers the file-size format provider, the distinct values of TypeCodeEx, the run-once rule of
 * DisposableObject and the numeric helpers on double, each by direct comparison with expected
 * values.
 */
using System;
using System.Linq;
using Xunit;

namespace ToolBox.Tests
{
    public class HelpersTests
    {
        /// <summary>
        /// Counts how often each dispose hook runs, so that a second Dispose can be shown to do
        /// nothing.
        /// </summary>
        class Resource : DisposableObject
        {
            public int Managed, Unmanaged;
            protected override void DisposeManagedResources() { Managed++; }
            protected override void DisposeUnmanagedResources() { Unmanaged++; }
        }

        [Fact]
        public void FormatsFileSizes()
        {
            var sizes = new FileSizeFormatProvider();
            // AT picks the unit itself: 1536 bytes becomes 1.5 KB, while exactly 1024 still prints
            // in bytes.
            Assert.Equal(1.5m.ToString("N2") + "KB", string.Format(sizes, "{0:AT}", 1536L));
            Assert.Equal(1024m.ToString("N2") + "Bytes", string.Format(sizes, "{0:AT}", 1024));
            // Lower-case at behaves the same, and decimal input works too: 3 × 1024³ gives 3 GB.
            Assert.Equal(3m.ToString("N2") + "GB", string.Format(sizes, "{0:at}", 3m * 1024 * 1024 * 1024));
            // A unit name followed by a digit fixes both the unit and the number of decimals, so
            // MB1 gives megabytes with one decimal.
            Assert.Equal(1m.ToString("N1") + "MB", string.Format(sizes, "{0:MB1}", 1048576L));
            // Formats the provider does not know fall back to the value's own formatting, and
            // doubles are not converted even with AT.
            Assert.Equal(1.5.ToString("N1"), string.Format(sizes, "{0:N1}", 1.5));
            Assert.Equal(1536.0.ToString("AT"), string.Format(sizes, "{0:AT}", 1536.0));
        }

        [Fact]
        public void EveryTypeCodeMarkerHasItsOwnValue()
        {
            var values = Enum.GetValues(typeof(TypeCodeEx)).Cast<TypeCodeEx>().ToList();
            Assert.Equal(values.Count, values.Distinct().Count());
        }

        [Fact]
        public void DisposesOnce()
        {
            var resource = new Resource();
            resource.Dispose();
            resource.Dispose();
            Assert.True(resource.Disposed);
            Assert.Equal(1, resource.Managed);
            Assert.Equal(1, resource.Unmanaged);
        }

        [Fact]
        public void DoubleHelpers()
        {
            Assert.Equal(3.0, 3.ToDouble());
            Assert.Equal(4.0, 4L.ToDouble());
            // Halves round to even, so 2.5 becomes 2, and a value beyond the int range throws
            // OverflowException.
            Assert.Equal(2.0, 2.5.RoundToInt());
            // The default epsilon is tighter than 0.1. With 0.1 given, a gap of 0.05 counts as
            // equal, and infinity compares equal to itself.
            Assert.False(1.0.CompareWithEpsilon(1.1));
            Assert.True(1.0.CompareWithEpsilon(1.05, 0.1));
            Assert.True(double.PositiveInfinity.CompareWithEpsilon(double.PositiveInfinity));
            Assert.Throws<OverflowException>(() => 1e20.RoundToInt());
        }
    }
}
