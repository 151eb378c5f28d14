/*
 * Tests the respondent list by writing Int32 records through a writer and reading them back by
 * index. It covers an empty writer and a second writer that replaces the records. It also tests
 * eviction in the size-limited cache.
 */
using System;
using System.IO;
using System.Linq;
using System.IO.MemoryMappedFiles;
using BRASATEC.Application;
using Xunit;

namespace BRASATEC.Analysis.Tests
{
    public class RespondentListTests
    {
        /// <summary>
        /// A record of one Int32
        /// </summary>
        public class Record : IMemoryMappedFileSerialization, IBinaryFileSerialization
        {
            public Int32 Value;

            public Int32 SerializedSize { get { return 4; } }
            public void Serialize(BinaryWriter writer) { writer.Write(Value); }
            public void Deserialize(MemoryMappedViewAccessor accessor) { Value = accessor.ReadInt32(0); }
        }

        /// <summary>
        /// At least one value is needed, since values[0] is read, and the helper uses both Add and
        /// AddRange.
        /// </summary>
        static void Write(RespondentList<Record> list, params Int32[] values)
        {
            using (RespondentList<Record>.RespondentListWriter writer = list.GetWriter())
            {
                writer.Add(new Record { Value = values[0] });
                writer.AddRange(values.Skip(1).Select(v => new Record { Value = v }));
            }
        }

        [Fact]
        public void ReadsBackTheRecordsWritten()
        {
            using (RespondentList<Record> list = new RespondentList<Record>())
            {
                Write(list, 7, 8, 9);

                Assert.Equal(3, list.Count);
                Assert.Equal(new[] { 7, 8, 9 }, new[] { list[0].Value, list[1].Value, list[2].Value });
                // An index equal to Count must throw IndexOutOfRangeException.
                Assert.Throws<IndexOutOfRangeException>(() => list[list.Count]);
            }
        }

        [Fact]
        public void ClosingAWriterWithNoRecordsLeavesAnEmptyList()
        {
            using (RespondentList<Record> list = new RespondentList<Record>())
            {
                list.GetWriter().Close();

                Assert.Equal(0, list.Count);
            }
        }

        [Fact]
        public void ASecondWriterReplacesTheRecords()
        {
            using (RespondentList<Record> list = new RespondentList<Record>())
            {
                Write(list, 1, 2);
                Assert.Equal(1, list[0].Value);
                // The second writer replaces the records rather than appending, so Count stays 2.
                Write(list, 3, 4);

                Assert.Equal(2, list.Count);
                Assert.Equal(new[] { 3, 4 }, new[] { list[0].Value, list[1].Value });
            }
        }

        [Fact]
        public void TheCacheDropsTheOldestRecordWhenFull()
        {
            // Each record weighs 4 bytes against a limit of 8. The third Add brings the total to
            // 12, so key 0 is dropped and the total falls back to 8. The indexer then returns null
            // for key 0.
            Cache<Int32, Record> cache = new Cache<Int32, Record>(8);
            cache.Add(0, new Record { Value = 10 });
            cache.Add(1, new Record { Value = 11 });
            cache.Add(2, new Record { Value = 12 });

            Assert.Null(cache[0]);
            Assert.Equal(11, cache[1].Value);
            Assert.Equal(12, cache[2].Value);
        }
    }
}
