/*
 * Checks the PathEx helpers on paths built with the platform separator, so that the expected
 * strings hold on any system. A second test checks which bad arguments throw.
 */
using System;
using System.IO;
using Xunit;

namespace ToolBox.Tests
{
    public class PathExTests
    {
        [Fact]
        public void PathHelpers()
        {
            var sep = Path.DirectorySeparatorChar.ToString();
            // The base counts as a folder with or without a trailing separator: from base/a/b, one
            // level up reaches c, and from base/a/ no climb is needed.
            Assert.Equal(string.Join(sep, "..", "c", "d.txt"), PathEx.RelativePathTo(string.Join(sep, "base", "a", "b"), string.Join(sep, "base", "a", "c", "d.txt")));
            Assert.Equal(string.Join(sep, "c", "d.txt"), PathEx.RelativePathTo(string.Join(sep, "base", "a") + sep, string.Join(sep, "base", "a", "c", "d.txt")));

            // A bare separator root counts as relative by the code's own rule.
            Assert.True(PathEx.IsRelative(sep + "dir"));
            // Null counts as relative, and a plain name is relative and not rooted.
            Assert.True(PathEx.IsRelative(null));
            Assert.True(PathEx.IsRelative("dir"));
            Assert.False(PathEx.IsRootedPath("dir"));

            // The delimiter is added only when it is missing, the ref overload changes the
            // variable in place, and an empty string stays empty.
            Assert.Equal("dir" + sep, PathEx.IncludePathDelimiter("dir"));
            var path = "dir" + sep;
            PathEx.IncludePathDelimiter(ref path);
            Assert.Equal("dir" + sep, path);
            Assert.Equal("", PathEx.IncludePathDelimiter(""));

            Assert.True(PathEx.IsDirectory(Path.GetTempPath()));
            // A trailing separator marks a directory even when nothing exists there; an existing
            // folder also counts, while a missing file name does not.
            Assert.True(PathEx.IsDirectory("not-there" + sep));
            Assert.False(PathEx.IsDirectory(Path.Combine(Path.GetTempPath(), "not-there.txt")));

            // Separators count as invalid characters and are replaced one for one.
            Assert.Equal("a_b", PathEx.RemoveInvalidCharacters("a" + sep + "b", '_'));
            // Called with false, the path lies under the local application data folder.
            Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), PathEx.GetUserAppDataPath(false));
        }

        [Fact]
        public void UnrelatedOrUnrootedPathsThrow()
        {
            // Paths with nothing in common throw ArgumentException, and a null path throws
            // ArgumentNullException.
            Assert.Throws<ArgumentException>(() => PathEx.RelativePathTo("a", "b"));
            Assert.Throws<ArgumentNullException>(() => PathEx.RelativePathTo(null, "b"));
            // Unrooted base paths must raise ArgumentNullException here.
            Assert.Throws<ArgumentNullException>(() => PathEx.ExpandRelativePath("base", "dir"));
            Assert.Throws<ArgumentNullException>(() => PathEx.ChangeBasePath("old", "new", "dir"));
        }
    }
}
