/*
 * Extension methods that divide a list or sequence into a requested number of groups. Partition
 * and PartitionEven cut contiguous index runs and differ only in where leftover items go. Split
 * deals items round-robin by position. The Sorted variants order items by a key, then call
 * PartitionEven or Split.
 */
namespace GARMEREL.Lib {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class SOLRITRALinqExtensions {
        public static List<List<T>> Partition<T>(this IList<T> list, int totalPartitions) {
            if (list == null)
                throw new ArgumentNullException("list");
            if (totalPartitions < 1)
                throw new ArgumentOutOfRangeException("totalPartitions");

            var partitions = new List<List<T>>(totalPartitions);
            var index = 0;

            // For 10 items in 3 partitions this gives listSize 3 and remainder 1, so the loop
            // fills items 0 to 8.
            var listSize = (int) Math.Floor((double) list.Count() / totalPartitions);
            var remainder = list.Count % totalPartitions;
            var inverseRemainder = list.Count - remainder;

            List<T> currentPartition = null;
            for (var i = 0; i < inverseRemainder; i += listSize) {
                currentPartition = new List<T>();
                partitions.Add(currentPartition);

                for (var k = i; k < i + listSize && k < list.Count; k++) {
                    index = k;
                    currentPartition.Add(list[index]);
                }
            }

            // Leftovers join the last chunk, giving sizes 3, 3 and 4. With fewer items than
            // partitions the loop never runs, and all items form one partition.
            if (remainder != 0) {
                if (currentPartition == null || partitions.Count == totalPartitions - 1) {
                    currentPartition = new List<T>();
                    partitions.Add(currentPartition);
                }

                for (var j = inverseRemainder; j < list.Count; j++)
                    currentPartition.Add(list[j]);
            }

            return partitions;
        }

        public static List<List<T>> PartitionEven<T>(this IList<T> list, int totalPartitions) {
            if (list == null)
                throw new ArgumentNullException("list can't be null");
            if (totalPartitions < 1)
                throw new ArgumentOutOfRangeException("totalPartitions must be greater than 1");

            var partitions = new List<List<T>>(totalPartitions);

            var listSize = (int) Math.Floor((double) list.Count() / totalPartitions);
            var remainder = list.Count % totalPartitions;

            List<T> currentPartition = null;
            // The first partitionThreshold chunks get listSize items and the rest get one more, so
            // 7 items in 4 give 1, 2, 2, 2. With fewer items than partitions, listSize is 0 and
            // each item becomes its own partition.
            int partitionThreshold = totalPartitions - remainder;

            for (int i = 0; i < list.Count(); i += listSize + ((i < (partitionThreshold * listSize)) ? 0 : 1)) {
                currentPartition = new List<T>();
                partitions.Add(currentPartition);

                for (int k = i; k < i + listSize + ((i < (partitionThreshold * listSize)) ? 0 : 1); k++)
                    currentPartition.Add(list[k]);
            }

            return partitions;
        }

        public static IEnumerable<IEnumerable<T>> PartitionEvenSorted<T, TKey>(this IList<T> source, int numberOfGroup, Func<T, TKey> func) {
            return source.OrderBy(func).ToList().PartitionEven(numberOfGroup);
        }

        public static IEnumerable<IEnumerable<T>> Split<T>(this IEnumerable<T> source, int numberOfGroup) {

            // Item i goes to group i % numberOfGroup, and groups keep first-appearance order. The
            // query is deferred, so a zero group count throws DivideByZeroException only on
            // enumeration.
            var enumerable = source.Select((x, i) => new { Index = i, Value = x })
               .GroupBy(x => x.Index % numberOfGroup)
               .Select(x => x.Select(v => v.Value).ToList());

            return enumerable;
        }

        public static IEnumerable<IEnumerable<T>> SplitSorted<T, TKey>(this IList<T> source, int numberOfGroup, Func<T, TKey> func) {
            // Keys 1 to 6 in 2 groups give {1,3,5} and {2,4,6}.
            return source.OrderBy(func).Split(numberOfGroup);
        }
    }
}
