/*
 * Stores the identity of a family, organization, plant, shop, model and machine, each as a string
 * name and a uint id pair, behind IDtvFamilyDescriptor. Every property is a plain get and set over
 * its own field with no validation, so names may be null and ids stay 0 until assigned. Clone
 * copies all twelve fields into a new instance.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Контейнер данных о семействе
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [Guid("CA47AEED-9AE1-460e-81E3-86EECAEDE64D")]
    sealed
        public class DtvFamilyDescriptorImpl : IDtvFamilyDescriptor, ICloneable
    {

        #region IDtvFamilyDescriptor Members

        /// <summary>
        /// Name and id are stored separately; setting one never updates the other, so callers keep
        /// each pair consistent themselves.
        /// </summary>
        string IDtvFamilyDescriptor.FamilyName
        {
            get
            {
                return m_FamilyName;
            }
            set
            {
                m_FamilyName = value;
            }
        }

        /// <summary>
        /// 0 is the value when never set; the class does not tell that apart from an assigned 0.
        /// </summary>
        uint IDtvFamilyDescriptor.FamilyId
        {
            get
            {
                return m_FamilyId;
            }
            set
            {
                m_FamilyId = value;
            }
        }

        string IDtvFamilyDescriptor.OrganizationName
        {
            get
            {
                return m_OrganizationName;
            }
            set
            {
                m_OrganizationName = value;
            }
        }

        uint IDtvFamilyDescriptor.OrganizationId
        {
            get
            {
                return m_OrganizationId;
            }
            set
            {
                m_OrganizationId = value;
            }
        }

        string IDtvFamilyDescriptor.PlantName
        {
            get
            {
                return m_PlantName;
            }
            set
            {
                m_PlantName = value;
            }
        }

        uint IDtvFamilyDescriptor.PlantId
        {
            get
            {
                return m_PlantId;
            }
            set
            {
                m_PlantId = value;
            }
        }

        string IDtvFamilyDescriptor.ShopName
        {
            get
            {
                return m_ShopName;
            }
            set
            {
                m_ShopName = value;
            }
        }

        uint IDtvFamilyDescriptor.ShopId
        {
            get
            {
                return m_ShopId;
            }
            set
            {
                m_ShopId = value;
            }
        }

        string IDtvFamilyDescriptor.ModelName
        {
            get
            {
                return m_ModelName;
            }
            set
            {
                m_ModelName = value;
            }
        }

        uint IDtvFamilyDescriptor.ModelId
        {
            get
            {
                return m_ModelId;
            }
            set
            {
                m_ModelId = value;
            }
        }

        string IDtvFamilyDescriptor.MachineName
        {
            get
            {
                return m_MachineName;
            }
            set
            {
                m_MachineName = value;
            }
        }

        uint IDtvFamilyDescriptor.MachineId
        {
            get
            {
                return m_MachineId;
            }
            set
            {
                m_MachineId = value;
            }
        }

        #endregion

        /// <summary>
        /// Fields come in name/id pairs in the same order as the interface properties.
        /// </summary>
        private string m_FamilyName;
        private uint m_FamilyId;
        private string m_OrganizationName;
        private uint m_OrganizationId;
        private string m_PlantName;
        private uint m_PlantId;
        private string m_ShopName;
        private uint m_ShopId;
        private string m_ModelName;
        private uint m_ModelId;
        private string m_MachineName;
        private uint m_MachineId;

        #region ICloneable Members

        /// <summary>
        /// Strings are immutable and ids are value types, so copying field by field gives a clone
        /// fully independent of the source.
        /// </summary>
        object ICloneable.Clone()
        {
            DtvFamilyDescriptorImpl impl = new DtvFamilyDescriptorImpl();
            // Any field added to the class must also be copied here, or clones will carry its
            // default value.
            impl.m_FamilyName = m_FamilyName;
            impl.m_FamilyId = m_FamilyId;
            impl.m_OrganizationName = m_OrganizationName;
            impl.m_OrganizationId = m_OrganizationId;
            impl.m_PlantName = m_PlantName;
            impl.m_PlantId = m_PlantId;
            impl.m_ShopName = m_ShopName;
            impl.m_ShopId = m_ShopId;
            impl.m_ModelName = m_ModelName;
            impl.m_ModelId = m_ModelId;
            impl.m_MachineName = m_MachineName;
            impl.m_MachineId = m_MachineId;
            return impl;
        }

        #endregion
    }
}
