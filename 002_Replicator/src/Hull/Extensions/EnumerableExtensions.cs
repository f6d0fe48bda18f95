using System;
using System.Collections.Generic;

namespace Hull.Extensions
{
    /// <summary>
    /// LINQ-like helpers. Map and Filter run at once and return a list, so a result taken before
    /// its elements change keeps what matched then. Methods named as in System.Linq end with an
    /// optional argument that the callers leave out: in a file that imports both namespaces the
    /// System.Linq method needs no default filled in, so it is the better match, not an ambiguous one.
    /// </summary>
    public static class EnumerableExtensions
    {
        public static IEnumerable<TResult> Map<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            var result = new List<TResult>();
            foreach (var item in source)
                result.Add(selector(item));
            return result;
        }

        public static IEnumerable<T> Filter<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.Filter((item, i) => predicate(item));
        }

        public static IEnumerable<T> Filter<T>(this IEnumerable<T> source, Func<T, int, bool> predicate)
        {
            var result = new List<T>();
            var index = 0;
            foreach (var item in source)
            {
                if (predicate(item, index++))
                    result.Add(item);
            }
            return result;
        }

        /// <summary>The source itself, seen as a sequence.</summary>
        public static IEnumerable<T> That<T>(this IEnumerable<T> source)
        {
            return source;
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }

        /// <summary>Hands the seed and each element to the action, which fills the seed; returns the seed.</summary>
        public static TAcc Accumulate<T, TAcc>(this IEnumerable<T> source, TAcc seed, Action<TAcc, T> action)
        {
            foreach (var item in source)
                action(seed, item);
            return seed;
        }

        public static TAcc Reduce<T, TAcc>(this IEnumerable<T> source, TAcc seed, Func<TAcc, T, TAcc> func)
        {
            foreach (var item in source)
                seed = func(seed, item);
            return seed;
        }

        public static bool Any<T>(this IEnumerable<T> source, Func<T, bool> predicate, int startIndex = 0)
        {
            return IndexOf(source, predicate, startIndex) != -1;
        }

        public static bool All<T>(this IEnumerable<T> source, Func<T, bool> predicate, int startIndex = 0)
        {
            return IndexOf(source, item => !predicate(item), startIndex) == -1;
        }

        /// <summary>The number of elements from startIndex on, or of those that match the predicate.</summary>
        public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate = null, int startIndex = 0)
        {
            var count = 0;
            var index = 0;
            foreach (var item in source)
            {
                if (index++ >= startIndex && (predicate == null || predicate(item)))
                    count++;
            }
            return count;
        }

        /// <summary>True when the sequence has no elements.</summary>
        public static bool Empty<T>(this IEnumerable<T> source)
        {
            using (var e = source.GetEnumerator())
                return !e.MoveNext();
        }

        /// <summary>The first element, or the first that matches the predicate.</summary>
        public static T First<T>(this IEnumerable<T> source, Func<T, bool> predicate = null)
        {
            foreach (var item in source)
            {
                if (predicate == null || predicate(item))
                    return item;
            }
            throw new InvalidOperationException("No element found");
        }

        /// <summary>The last element, or the last that matches the predicate.</summary>
        public static T Last<T>(this IEnumerable<T> source, Func<T, bool> predicate = null)
        {
            var found = false;
            var last = default(T);
            foreach (var item in source)
            {
                if (predicate == null || predicate(item))
                {
                    last = item;
                    found = true;
                }
            }
            if (!found)
                throw new InvalidOperationException("No element found");
            return last;
        }

        public static T At<T>(this IEnumerable<T> source, int index)
        {
            foreach (var item in source)
            {
                if (index-- == 0)
                    return item;
            }
            throw new ArgumentOutOfRangeException("index");
        }

        /// <summary>The first element that matches, or the default value.</summary>
        public static T Find<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (var item in source)
            {
                if (predicate(item))
                    return item;
            }
            return default(T);
        }

        public static int IndexOf<T>(this IEnumerable<T> source, T value)
        {
            var comparer = EqualityComparer<T>.Default;
            return source.IndexOf(item => comparer.Equals(item, value));
        }

        /// <summary>The index of the first element that matches, or -1.</summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return IndexOf(source, predicate, 0);
        }

        private static int IndexOf<T>(IEnumerable<T> source, Func<T, bool> predicate, int startIndex)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (index >= startIndex && predicate(item))
                    return index;
                index++;
            }
            return -1;
        }

        public static bool Contains<T>(this IEnumerable<T> source, T value, IEqualityComparer<T> comparer = null)
        {
            comparer = comparer ?? EqualityComparer<T>.Default;
            return source.IndexOf(item => comparer.Equals(item, value)) != -1;
        }

        /// <summary>True when any element matches.</summary>
        public static bool Contains<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.IndexOf(predicate) != -1;
        }

        /// <summary>Same elements in the same order.</summary>
        public static bool AreEqual<T>(this IEnumerable<T> source, IEnumerable<T> other)
        {
            var comparer = EqualityComparer<T>.Default;
            using (var a = source.GetEnumerator())
            using (var b = other.GetEnumerator())
            {
                while (true)
                {
                    var hasA = a.MoveNext();
                    if (hasA != b.MoveNext())
                        return false;
                    if (!hasA)
                        return true;
                    if (!comparer.Equals(a.Current, b.Current))
                        return false;
                }
            }
        }

        /// <summary>A copy; with distinct, each element is kept only at its first occurrence.</summary>
        public static List<T> ToList<T>(this IEnumerable<T> source, bool distinct = false)
        {
            var result = new List<T>();
            var seen = distinct ? new HashSet<T>() : null;
            foreach (var item in source)
            {
                if (seen == null || seen.Add(item))
                    result.Add(item);
            }
            return result;
        }

        public static T[] ToArray<T>(this IEnumerable<T> source, bool distinct = false)
        {
            return source.ToList(distinct).ToArray();
        }

        private static readonly Random Random = new Random();

        /// <summary>A shuffled copy; the source keeps its order.</summary>
        public static IList<T> Shuffle<T>(this IEnumerable<T> source)
        {
            var result = source.ToList(false);
            for (var i = result.Count - 1; i > 0; i--)
            {
                var j = Random.Next(i + 1);
                var swap = result[i];
                result[i] = result[j];
                result[j] = swap;
            }
            return result;
        }
    }
}
