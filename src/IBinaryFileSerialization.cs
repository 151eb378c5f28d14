using System;
using System.IO;

namespace BRASATEC.Application
{
    /// <summary>
    /// A record that can be written to a binary file
    /// </summary>
    public interface IBinaryFileSerialization
    {
        /// <summary>
        /// Write the record
        /// </summary>
        /// <param name="writer">The writer to write the record to</param>
        void Serialize(BinaryWriter writer);

        /// <summary>
        /// Number of bytes that Serialize writes
        /// </summary>
        Int32 SerializedSize { get; }
    }
}
