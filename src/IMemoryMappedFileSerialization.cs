using System.IO.MemoryMappedFiles;

namespace BRASATEC.Application
{
    /// <summary>
    /// A record that can be read from a memory mapped file
    /// </summary>
    public interface IMemoryMappedFileSerialization
    {
        /// <summary>
        /// Read the record
        /// </summary>
        /// <param name="accessor">A view that starts at the record</param>
        void Deserialize(MemoryMappedViewAccessor accessor);
    }
}
