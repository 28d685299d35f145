/*
 * Declares the contracts for the id-based serializer. One interface writes objects and lists, one
 * reads them back by type, and one lets objects write and read their own fields through a manager.
 */
using System;
using System.IO;

namespace Zenledor.ASTDCommonInterfaces {
    public interface IASTDSerializerManager {
        void WriteObjectToStream(object obj, BinaryWriter bw);
        void WriteListObjectsToStream(object obj, BinaryWriter bw);
    }

    public interface IASTDDeSerializerManager {
        object ReadObjectFromStream(BinaryReader br, Type type);
        object ReadListObjectsFromStream(BinaryReader br, Type tlist, Type titem);
    }

    public interface IASTDStreamSerializer {
        void ReadFromStream(IASTDDeSerializerManager mng, BinaryReader br);
        void WriteToStream(IASTDSerializerManager mng, BinaryWriter bw);
    }
}
