using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.MemoryMappedFiles;
using BRASATEC.Application;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// Records are written once to a temporary file through a writer, then read back through a
    /// memory map with a size-limited cache in front.
    /// </summary>
    public class RespondentList<T> : IDisposable where T : IMemoryMappedFileSerialization, IBinaryFileSerialization, new()
    {
        public const int CacheSize = 1024 * 1024 * 128; // 128MB

        private MemoryMappedFile mmf;
        private String strFileName = string.Empty;
        private List<long> lstOffsets = new List<long>();
        private List<Int32> lstLengths = new List<Int32>();
        private Cache<Int32, T> cache = new Cache<int, T>(CacheSize);

        public RespondentList()
        {
        }

        /// <summary>
        /// Destroy the list
        /// </summary>
        ~RespondentList()
        {
            // The finalizer frees the map and deletes the temporary file if Dispose was never
            // called.
            this.Dispose();
        }

        /// <summary>
        /// Number of records in the list
        /// </summary>
        public Int32 Count
        {
            get
            {
                return lstOffsets.Count;
            }
        }

        /// <summary>
        /// Get the respondent at the specified index
        /// </summary>
        /// <param name="idx">The index of the respondent to get</param>
        /// <returns>A reference to the respondent to get</returns>
        public T this[Int32 idx]
        {
            get
            {
                if (idx < 0 || idx > this.Count - 1)
                    throw new IndexOutOfRangeException();

                // A cache miss reads the record again from its own view into the file, using the
                // offset and length recorded when it was written.
                T resp = cache[idx];
                if (resp == null)
                {
                    // mmf exists only after the writer has been closed, so reading before then
                    // fails.
                    using (MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor(lstOffsets[idx], lstLengths[idx]))
                    {
                        resp = new T();
                        resp.Deserialize(accessor);
                        cache.Add(idx, resp);
                    }
                }
                return resp;
            }
        }

        /// <summary>
        /// Get a writer for the list. The list can be read once the writer is closed.
        /// </summary>
        /// <returns>A respondent list writer for the list</returns>
        public RespondentListWriter GetWriter()
        {
            // Remove a previously written file
            if (File.Exists(strFileName))
                this.Dispose();

            // Each call to GetWriter starts a new temporary file and an empty list.
            strFileName = Path.GetTempFileName();
            lstOffsets.Clear();
            lstLengths.Clear();
            cache = new Cache<int, T>(CacheSize);

            // Delay memmap creation until we create the writer.  This way I won't memmap file that doesn't exist...
            return new RespondentListWriter
            {
                list = this,
                writer = new BinaryWriter(File.Create(strFileName)),
                finished = () => 
                {
                    // Delay creating the memory mapped file if we need to
                    if (mmf == null)
                    {
                        if (!File.Exists(strFileName))
                            throw new Exception("The respondent list has not been created.");
                        // The map can only be opened once the write stream has been closed, which
                        // is why this runs from the writer's Close. An empty file can't be mapped,
                        // and a list with no records never reads it.
                        if (this.Count > 0)
                            mmf = MemoryMappedFile.CreateFromFile(strFileName);
                    }
                }
            };
        }

        /// <summary>
        /// Destroy the list. This will also destroy the file.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (mmf != null)
                {
                    mmf.Dispose();
                    mmf = null;
                }
                // Errors are swallowed, so a file that is still locked stays on disk without any
                // error being reported.
                if (File.Exists(strFileName))
                    File.Delete(strFileName);
            }
            catch 
            {
                // We don't want to fail if we can't remove the respondent list... this will only hurt performance
            }
        }

        /// <summary>
        /// A means of writing (batch) out to the respondent list. This keeps track
        /// of all of the offsets and gives the RespondentList the values it needs
        /// for reading the records back.
        /// </summary>
        public class RespondentListWriter : IDisposable
        {
            internal RespondentList<T> list;
            internal BinaryWriter writer;
            internal WritingFinishedHandler finished;

            /// <summary>
            /// Add a sample to the list
            /// </summary>
            /// <param name="resp">The sample to add to the list</param>
            public void Add(T resp)
            {
                // The offset relies on SerializedSize matching exactly what Serialize writes; any
                // mismatch shifts every record that follows.
                Int32 len = resp.SerializedSize;
                long offset = 0;
                if (list.Count > 0)
                    offset = list.lstOffsets.Last() + list.lstLengths.Last();
                resp.Serialize(writer);
                list.lstOffsets.Add(offset);
                list.lstLengths.Add(len);
            }

            /// <summary>
            /// Add a set of samples to the list
            /// </summary>
            /// <param name="resps">A sequence of samples to add to the list</param>
            public void AddRange(params T[] resps)
            {
                foreach (T resp in resps)
                    this.Add(resp);
            }

            /// <summary>
            /// Write a sequence of respondents to the list
            /// </summary>
            /// <param name="resps">The sequence of respondents to add to the list</param>
            public void AddRange(IEnumerable<T> resps)
            {
                foreach (T resp in resps)
                    this.Add(resp);
            }

            /// <summary>
            /// Call when we're done writing records.  This closes the file and
            /// prepares the respondent list for reading.
            /// </summary>
            public void Close()
            {
                // Close the disk writer
                if (writer != null)
                {
                    // Closing twice does nothing the second time, but finished still runs; it
                    // opens the map only once.
                    writer.Close();
                    writer = null;
                }

                // Create the memory mapped file
                if (finished != null)
                    finished();
            }

            /// <summary>
            /// Calls Close()
            /// </summary>
            public void Dispose()
            {
                this.Close();
            }
        }

        // This is used to inform the respondent list that we're ready to 
        // use the respondent cache... we have to do this because we cannot
        // open the memory mapped file for reading while another stream has
        // it open for write
        internal delegate void WritingFinishedHandler();
    }
}
