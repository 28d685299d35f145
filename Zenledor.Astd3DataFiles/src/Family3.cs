/*
 * Holds a family's properties object and an array of Tag1 member tags that can be allocated only
 * once. CreateFamilyMembers fills the array with new tags and returns it for the caller to
 * populate. SetModifyFags(false) then switches every member tag to read-only.
 */
using System;
using Zenledor.DomainObjects;


namespace Zenledor.Astd3DataFiles
{
    internal sealed class Family3 : IFamily3
    {
        private readonly Family m_FamilyProperties = new Family();

        private Tag1[] m_FamilyMembers;


        #region IFamily3 Members
        public Family FamilyProperties
        {
            get { return m_FamilyProperties; }
        }
        #endregion

        #region IFamilyMembersHost Members
        public Tag1[] FamilyMembers
        {
            get { return m_FamilyMembers; }
        }

        public Tag1[] CreateFamilyMembers(int size)
        {
            // A second call is rejected so the tags already handed out stay in the array. The test
            // is on null, so even a first call with size 0 blocks later calls.
            if (m_FamilyMembers != null)
            {
                throw new NotSupportedException("Family members already created");
            }

            m_FamilyMembers = new Tag1[size];

            for (int i = 0; i < m_FamilyMembers.Length; i++)
            {
                m_FamilyMembers[i] = new Tag1();
            }

            return m_FamilyMembers;
        }
        #endregion

        #region IValidator Members
        internal void SetModifyFags(bool canModify)
        {
            if (!canModify)
            {
                for (int i = 0; i < m_FamilyMembers.Length; i++)
                {
                    m_FamilyMembers[i].EnableReadOnly();
                }
            }
        }
        #endregion
    }
}
