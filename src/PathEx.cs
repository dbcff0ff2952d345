using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using System.Linq;

namespace ToolBox
{
    /// <summary>
    /// System.IO.Path helpers.
    /// </summary>
    public class PathEx
    {
        //
        //Returns a relative path from one path to another.
        //
        public static string RelativePathTo(string BaseDirectory, string AFullPath)
        {
            // Both paths are split on the separator and compared case-insensitively, segment by
            // segment.
            if (BaseDirectory == null)
                throw new ArgumentNullException("BaseDirectory");
            if (AFullPath == null)
                throw new ArgumentNullException("AFullPath");
            if (IsRootedPath(BaseDirectory) && IsRootedPath(AFullPath))
            {
                // Rooted paths on different roots cannot be related, e.g. C:\\ and D:\\.
                if (String.Compare(Path.GetPathRoot(BaseDirectory), Path.GetPathRoot(AFullPath), true) != 0)
                    throw new ArgumentException(String.Format("Paths '{0}' and '{1}' have different roots, thus cannot compute relative path.",
                    BaseDirectory, AFullPath));
            }
            StringCollection baseDirs = new StringCollection();
            string[] baseDirsSplit = BaseDirectory.Split(Path.DirectorySeparatorChar);
            string[] aFullPathSplit = AFullPath.Split(Path.DirectorySeparatorChar);

            int numMatchDirs = Math.Min(baseDirsSplit.Length, aFullPathSplit.Length);
            int matchingDirIndex = -1;
            for (int i = 0; i < numMatchDirs; i++)
            {
                if (String.Compare(baseDirsSplit[i], aFullPathSplit[i], true) != 0)
                    break;
                matchingDirIndex = i;
            }
            // Throws when even the first segment differs.
            if (matchingDirIndex == -1)
                throw new ArgumentException(String.Format("Paths '{0}' and '{1}' do not share at least one parent directory.",
                    BaseDirectory, AFullPath));

            // Each remaining base segment adds "..", skipping empty ones so a trailing separator
            // adds nothing; e.g. base C:\\a\\b and target C:\\a\\c\\d.txt give ..\\c\\d.txt.
            for (int i = matchingDirIndex + 1; i < baseDirsSplit.Length; i++)
            {
                if (baseDirsSplit[i].Length > 0)
                    baseDirs.Add("..");
            }

            for (int i = matchingDirIndex + 1; i < aFullPathSplit.Length; i++)
            {
                baseDirs.Add(aFullPathSplit[i]);
            }

            string[] relative = new string[baseDirs.Count];
            baseDirs.CopyTo(relative, 0);
            return String.Join(Path.DirectorySeparatorChar.ToString(), relative);
        }

        //
        //Converts a relative path into an absolute path, relative to BasePath, and returns the absolute path.
        //
        public static string ExpandRelativePath(string BasePath, string RelativePath)
        {
            // Rooted paths are returned unchanged.
            if (IsRelative(RelativePath))
            {
                if (!IsRootedPath(BasePath))
                    throw new ArgumentNullException("BasePath is not rooted");
                // strip a leading separator, so that the path is combined with BasePath
                if (RelativePath.StartsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    RelativePath = RelativePath.Remove(0, 1);
                // GetFullPath resolves ".." segments after combining.
                return Path.GetFullPath(Path.Combine(BasePath, RelativePath));
            }
            return RelativePath;
        }

        //
        //Converts a path, relative to its base-path, into another path, relative to its base-path.
        //
        public static string ChangeBasePath(string OldBasePath, string NewBasePath, string RelativePath)
        {
            if (!IsRootedPath(OldBasePath))
                throw new ArgumentNullException("OldBasePath is not rooted");
            if (!IsRootedPath(NewBasePath))
                throw new ArgumentNullException("NewBasePath is not rooted");
            if (!IsRelative(RelativePath))
                throw new ArgumentNullException("RelativePath is not relative");

            // Goes through the absolute path so the new path is relative to NewBasePath.
            string absolutePath = ExpandRelativePath(OldBasePath, RelativePath);
            return RelativePathTo(NewBasePath, absolutePath);
        }

        //
        // Determines whether a path is relative.
        //
        public static bool IsRelative(string aPath)
        {
            // Null or empty counts as relative.
            if (String.IsNullOrEmpty(aPath))
                return true;

            try
            {
                // WARNING: This implementation is wrong, will give some false positives
                // for relative paths containing a volume name (e.g. C:file.txt)
                string root = Path.GetPathRoot(aPath);
                // A bare separator root, as in "\\dir", counts as relative too.
                return (String.IsNullOrEmpty(root) || root.Equals(Path.DirectorySeparatorChar.ToString(), StringComparison.InvariantCultureIgnoreCase));
            }
            catch
            {
                // Paths that GetPathRoot rejects are treated as relative.
                return true;
            }
        }

        //
        //Determines whether a path is already rooted.
        //
        public static bool IsRootedPath(string aPath)
        {
            return !IsRelative(aPath);
        }

        //
        //Ensures that a path always ends in a delimiter.
        //
        public static void IncludePathDelimiter(ref string path)
        {
            path = IncludePathDelimiter(path);
        }

        //
        //Makes sure that a path definition always ends in a delimiter.
        //
        public static string IncludePathDelimiter(string path)
        {
            if (!String.IsNullOrEmpty(path) && !path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path += Path.DirectorySeparatorChar;
            return path;
        }

        //
        //Determines whether the path is a filename or directory.
        //
        public static bool IsDirectory(string path)
        {
            // A path with no file name part, such as one ending in a separator, counts as a
            // directory even if it does not exist.
            return Directory.Exists(path) || String.IsNullOrEmpty(Path.GetFileName(path));
        }

        //
        //Returns a path to a directory where you can read/write data which the user can't pick up from the 
        //desktop (application data).
        //
        public static string GetUserAppDataPath(bool CreateDir)
        {
            string result = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Assembly assembly = Assembly.GetEntryAssembly();        // GetEntryAssembly = exe, GetExecutingAssembly = dll

            if (assembly != null)
            {
                Type attType = typeof(AssemblyCompanyAttribute);
                object[] obj = assembly.GetCustomAttributes(attType, false);
                // Throws if the entry assembly has no AssemblyCompany attribute.
                AssemblyCompanyAttribute comp = (AssemblyCompanyAttribute)obj[0];
                result = Path.Combine(result, comp.Company);
                result = Path.Combine(result, assembly.GetName().Name);
            }
            else    // called directly from and managed shell (such es nunit)
            {
                // Used when there is no entry assembly, so the AppDomain name stands in for
                // company and product.
                result = Path.Combine(result, AppDomain.CurrentDomain.FriendlyName);
            }

            if (CreateDir && (!Directory.Exists(result)))
                Directory.CreateDirectory(result);

            return result;
        }

        //
        //Converts a long path into a short one (8.3 notation).
        //
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern int GetShortPathName(string longPath, StringBuilder sb, int bufSize);

        public static string GetShortPath(string longPath)
        {
            // Paths whose short form exceeds the buffer come back as an empty string, as does a
            // failed call.
            StringBuilder sb = new StringBuilder(255);
            GetShortPathName(longPath, sb, sb.Capacity);
            return sb.ToString();
        }

        public static string RemoveInvalidCharacters(string fileName, char replaceWithChar)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            // Each invalid file name character is replaced in turn, e.g. "a:b" with '_' gives
            // "a_b".
            return invalidChars.Aggregate(fileName, (current, c) => current.Replace(c, replaceWithChar));
        }
    }
}
