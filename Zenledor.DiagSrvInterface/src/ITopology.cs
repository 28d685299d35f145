using Zenledor.DiagSrvInterface;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Интерфейс для получения данных о топологии
    /// </summary>
    public interface ITopology
    {
        /// <summary>
        /// Single-company view: plants, shops and machines are looked up without a company id.
        /// </summary>
        CompanyInfo GetCompanyInfo();
        List<PlantInfo> GetPlantsInfo();
        List<ShopInfo> GetShopsInfo(uint plantID);
        List<MachineInfo> GetMachinesInfo(uint plantID, uint shopID);
    }
    /// <summary>
    /// В данной версии интерфейса данные metodы имеют новый параметр, companyID.
    /// </summary>
    public interface ITopology2
    {
        /// <summary>
        /// ITopology2 does not extend ITopology. Each level is addressed by the ids of all the
        /// levels above it.
        /// </summary>
        List<CompanyInfo> GetCompaniesInfo();
        List<PlantInfo> GetPlantsInfo(uint companyID);
        List<ShopInfo> GetShopsInfo(uint companyID, uint plantID);
        List<MachineInfo> GetMachinesInfo(uint companyID, uint plantID, uint shopID);
    }
}
