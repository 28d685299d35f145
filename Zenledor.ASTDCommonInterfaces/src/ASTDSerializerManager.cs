/*
 * Writes object graphs to a binary stream and reads them back, giving each new object an integer
 * id so that shared and cyclic references survive the round trip. Each write or read starts with
 * an id: 0 stands for null, a known id refers to an object already handled, and a new id is
 * followed by that object's body. Objects write and read their own bodies through
 * IASTDStreamSerializer, passing this manager along for nested references, so one instance must
 * serve a whole graph and reads must follow the order of the writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;

namespace Zenledor.ASTDCommonInterfaces {
    public class ASTDSerializerManager : IASTDSerializerManager, IASTDDeSerializerManager, IDisposable {
        /// <summary>
        /// Next id to hand out; it starts at 1 because 0 is written for null.
        /// </summary>
        private int m_LasdId = 1;
        private SortedDictionary<int, object> m_Deserialized = new SortedDictionary<int, object>();
        /// <summary>
        /// Keyed by the object itself, so lookups use the object's Equals and GetHashCode.
        /// </summary>
        private Dictionary<object, int> m_Serialized = new Dictionary<object, int>();

        private int GetSerializedId(object obj) {
            int id = 0;
            if (m_Serialized.TryGetValue(obj, out id) == false)
                return 0;
            
            return id;
        }

        /// <summary>
        /// Returns 0 when obj is already registered; callers check GetSerializedId first, so they
        /// always get a fresh id here.
        /// </summary>
        private int RegisterSerialized(object obj) {
            int id = 0;
            if (m_Serialized.ContainsKey(obj) == false) {
                m_Serialized.Add(obj, m_LasdId);
                id = m_LasdId;               
                m_LasdId++;
            }

            return id;
        }

        private void RegisterDeserialized(int ObjectId, object obj) {
            if (m_Deserialized.ContainsKey(ObjectId) == false) {
                m_Deserialized.Add(ObjectId, obj);
            }
        }

        private object GetById(int ObjectId) {
            object obj = null;
            if (m_Deserialized.TryGetValue(ObjectId, out obj) == false)
                return null;

            return obj;
        }        

        #region IASTDSerializerManager Members

        public void WriteObjectToStream(object obj, System.IO.BinaryWriter bw) {
            int ObjectId = 0;
            if (obj == null) {
                bw.Write(ObjectId);
                return;
            }

            ObjectId = GetSerializedId(obj);
            if (ObjectId != 0) {
                bw.Write(ObjectId);
                return;
            }
            
            // Registering before the body is written means a reference back to obj from inside its
            // own body is written as the id alone, with no second body.
            ObjectId = RegisterSerialized(obj);
            bw.Write(ObjectId);
            
            IASTDStreamSerializer seri = obj as IASTDStreamSerializer;
            seri.WriteToStream(this, bw);
        }

        public void WriteListObjectsToStream(object obj, System.IO.BinaryWriter bw) {
            int ObjectId = 0;
            if (obj == null) {
                bw.Write(ObjectId);
                return;
            }

            ObjectId = GetSerializedId(obj);
            if (ObjectId != 0) {
                bw.Write(ObjectId);
                return;
            }

            ObjectId = RegisterSerialized(obj);
            bw.Write(ObjectId);
            
            // Layout is the id, then the element count, then each element as written by
            // WriteObjectToStream.
            IList ilist = obj as IList;
            bw.Write(ilist.Count);
            for (int i = 0; i < ilist.Count; i++) {
                object child = ilist[i];
                WriteObjectToStream(child, bw);
            }
        }
                
        #endregion

        #region IASTDDeSerializerManager Members
        public object ReadObjectFromStream(System.IO.BinaryReader br, Type type) {
            object obj = null;
            int ObjectId = br.ReadInt32();
            if (ObjectId == 0)
                return null;

            obj = GetById(ObjectId);
            if (obj != null)
                return obj;

            // Activator.CreateInstance(Type) needs a public parameterless constructor on type.
            obj = Activator.CreateInstance(type);
            // Registered before the body is read, so references back to this id inside the body
            // resolve to this same, partly filled instance.
            RegisterDeserialized(ObjectId, obj);

            IASTDStreamSerializer seri = obj as IASTDStreamSerializer;
            seri.ReadFromStream(this, br);                    
            return obj;
        }

        public object ReadListObjectsFromStream(System.IO.BinaryReader br, Type tlist, Type titem) {
            object obj = null;
            int ObjectId = br.ReadInt32();
            if (ObjectId == 0)
                return null;

            obj = GetById(ObjectId);
            if (obj != null)
                return obj;

            obj = Activator.CreateInstance(tlist);
            RegisterDeserialized(ObjectId, obj);

            // Every item is read with titem, so all elements are built as that one type.
            int count = br.ReadInt32();
            IList ilist = obj as IList;
            for (int i = 0; i < count; i++) {
                object item = ReadObjectFromStream(br, titem);
                ilist.Add(item);
            }

            return obj;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clears both id tables, so an object written after this gets a full body again instead of
        /// a back-reference.
        /// </summary>
        public void Dispose() {
            m_Deserialized.Clear();
            m_Serialized.Clear();
        }
        #endregion
    }
}
