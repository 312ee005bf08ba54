/*
 * Base for settings types that round-trip through DataContractSerializer. ExtensionData keeps XML
 * elements the current contract does not know, so saving a loaded object writes them back. SaveTo
 * serializes the runtime type and LoadFrom reads a given T. On an unusable stream or any
 * exception, SaveTo silently does nothing and LoadFrom returns null.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Autodesk.Mechatronics.CommonCtrls
{
    [DataContract]
    abstract class PersistentObject : BindableBase, IExtensibleDataObject
    {
        private ExtensionDataObject _extDataObject;

        #region IExtensibleDataObject interface
        public ExtensionDataObject ExtensionData
        {
            get { return _extDataObject; }
            set { _extDataObject = value; }
        }
        #endregion // End of IExtensibleDataObject interface

        public void SaveTo(Stream stream)
        {
            if ((null == stream) || !stream.CanWrite)
            {
                return;
            }

            try
            {
                // Uses GetType() so a subclass is written with its own contract, not with this
                // abstract one.
                DataContractSerializer dataSerializer = 
                    new DataContractSerializer(this.GetType());
                dataSerializer.WriteObject(stream, this);
            }
            catch (Exception)
            {}
        }

        public static T LoadFrom<T>(Stream stream) where T : PersistentObject
        {
            if ((null == stream) || !stream.CanRead)
            {
                return default(T);
            }

            T newObj = default(T);
            try
            {
                DataContractSerializer dataSerializer = new DataContractSerializer(typeof(T));
                newObj = dataSerializer.ReadObject(stream) as T;
            }
            catch (Exception)
            {}

            return newObj; 
        }        
    }
}
