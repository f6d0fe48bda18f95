/*
 * Contract for objects that write themselves through a BinaryWriter.
 */
using System.IO;

namespace Replicator.Interface.Serialization
{
    public interface IWriteable
    {
        void Serialize(BinaryWriter writer);
    }
}
