using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.WindowsAzure.Storage.Blob.Protocol;


namespace ToolBox
{
  public static partial class Extensions
  {
    /// <summary>
    /// startIndex is not checked: a negative value throws on the first read, and one at or past
    /// Length gives -1. Example: {3, 5, 7} from 1 with x &gt; 4 gives 1.
    /// </summary>
    public static int IndexOf<T> (this T [] array, int startIndex, Predicate<T> found)
    {
      for (var index = startIndex; index < array.Length; ++index)
        if (found (array [index]))
          return index;

      return -1;
    } // of IndexOf<T>


    /// <summary>
    /// Removes the first element of the <see cref="IEnumerable"/> list and return it.
    /// Runs in the linear time of list size.
    /// </summary>
    public static TSource Pop<TSource>(this List<TSource> source)
    {
      source.ThrowIfArgumentNull("source", "Cannot remove first element from a null list.").
             ThrowIfInvalidArgument(s => s.Count == 0, "source", "Cannot remove first element from an empty list.");

      // Removing index 0 shifts every later element down one place, hence the linear cost.
      var first = source.First();
      source.RemoveAt(0);

      return first;
    } // of AggregateEx.Pop


    /// <summary>
    /// Removes the first element of the <see cref="IEnumerable"/> list and return it.
    /// Runs in the linear time of list size.
    /// </summary>
    public static TSource Pop<TSource>(this IList<TSource> source)
    {
      source.ThrowIfArgumentNull("source", "Cannot remove first element from a null list.").
             ThrowIfInvalidArgument(s => s.Count == 0, "source", "Cannot remove first element from an empty list.");

      var first = source.First();
      source.RemoveAt(0);

      return first;
    } // of AggregateEx.Pop


    /// <summary>
    /// Enumerates only the items whose key was not yielded before.
    /// </summary>
    public static IEnumerable<TSource> DistinctBy<TSource, TKey> (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
    {
      // The first item seen for each key wins and order is kept; each enumeration starts a fresh
      // set.
      var seenKeys = new HashSet<TKey>();

      foreach (var item in source)
        if (seenKeys.Add (keySelector (item)))
          yield return item;

    } // of Extensions.DistinctBy


    /// <summary>
    /// Unsafe slices the collection into consecutive chunks, doesn't check any constrains
    /// on the caller. Use carefully when iterating a collection.
    /// </summary>
    /// <typeparam name="T">The slice item type.</typeparam>
    /// <param name="this">The collection to slice.</param>
    /// <param name="maxItems">The maximum number of items to enumerate.</param>
    /// <returns>Each time new list is enumerated which is up to <paramref name="maxItems"/> length.</returns>
    public static IEnumerable<IEnumerable<T>> TakeFromCurrentUnSafe<T> (this IEnumerable<T> @this, int maxItems)
    {
      var enumerator = @this.GetEnumerator ();

      while (enumerator.MoveNext ())
        yield return enumerator.TakeFromCurrent (maxItems).ToArray();

    } // of Extensions.TakeFromCurrent


    /// <summary>
    /// Expects MoveNext to have returned true already, since Current is yielded first.
    /// </summary>
    public static IEnumerable<T> TakeFromCurrent<T> (this IEnumerator<T> @this, int howMany)
    {
      while (howMany > 0)
      {
        yield return @this.Current;

        // Decrementing first means the last item taken does not advance the enumerator, so the
        // caller's next MoveNext lands on the following item.
        if (--howMany > 0 && !@this.MoveNext())
          break;
      }

    } // of Extensions.TakeFromCurrent


    /// <summary>
    /// Throws <see cref="ArgumentNullException"/> when the value is null, else returns it to chain further checks.
    /// </summary>
    public static T ThrowIfArgumentNull<T> (this T @this, string paramName, string message)
    {
      if (@this == null)
        throw new ArgumentNullException (paramName, message);

      return @this;
    } // of Extensions.ThrowIfArgumentNull


    /// <summary>
    /// Throws <see cref="ArgumentException"/> when the predicate holds for the value, else returns it.
    /// </summary>
    public static T ThrowIfInvalidArgument<T> (this T @this, Predicate<T> invalid, string paramName, string message)
    {
      if (invalid (@this))
        throw new ArgumentException (message, paramName);

      return @this;
    } // of Extensions.ThrowIfInvalidArgument
  } // of Extensions
} // of namespace Toolbox
