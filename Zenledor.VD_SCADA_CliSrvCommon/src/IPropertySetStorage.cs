/*
 * Contracts for a tree of storages, where each node holds named string property sets and named
 * child storages, and the permanent form adds Save.
 */
using System;
using System.Collections.Generic;

namespace Zenledor.VD_SCADA_CliSrvCommon
{
    public interface IPropertySetPermanentStorage : IPropertySetStorage
    {
        void Save();
    }

    public interface IPropertySetStorage
    {
        IPropertySets GetPropertySets();
        /// <summary>
        /// PropertySetStorage creates a missing child here, while GetExistingPropertySetStorage
        /// returns null instead.
        /// </summary>
        IPropertySetStorage GetPropertySetStorage(String propertySetSubStorageName);
        IPropertySetStorage GetExistingPropertySetStorage(String propertySetSubStorageName);
        IEnumerable<String> EnumSubStorageNames();
    }

    public interface IPropertySets
    {
        String ReadProperties(String propertySetName);
        void WriteProperties(String propertySetName, String properties);
        IEnumerable<String> EnumPropertySetNames();
    }
}
