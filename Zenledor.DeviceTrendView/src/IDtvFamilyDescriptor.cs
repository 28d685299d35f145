/*
 * Defines name and uint id pairs for a family, organization, plant, shop, model and machine;
 * DtvFamilyDescriptorImpl implements it with plain fields.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Контейнер данных о семействе
    /// </summary>
    [Guid("6737FF51-1C2B-4911-BE72-8134EEE3BB63")]
    [ComVisible(true)]
    public interface IDtvFamilyDescriptor
    {
        /// <summary>
        /// Each name has a matching id property below it, set independently.
        /// </summary>
        string FamilyName { get; set; }

        uint FamilyId { get; set; }

        string OrganizationName { get; set; }

        uint OrganizationId { get; set; }

        string PlantName { get; set; }

        uint PlantId { get; set; }

        string ShopName { get; set; }

        uint ShopId { get; set; }

        string ModelName { get; set; }

        uint ModelId { get; set; }

        string MachineName { get; set; }

        uint MachineId { get; set; }
    }
}
