/*
 * Declares account types plus account-level and system-level permission enums. The permissions
 * carry explicit, gapped values, and a member without one takes the previous value plus one, e.g.
 * CanManageUsers = 31 and CanManageSubAccounts = 62.
 */
namespace Torlalor.PowerCommand.MobileClient.Models
{
    public enum AccountType
    {
        Distributor,
        Commercial,
        Consumer,
        Dealer
    }

    public enum AccountPermissions
    {
        CanView,
        CanManage,
        CanActAsOwner = 3,
        CanManageSites = 20,
        CanViewUsers = 30,
        CanManageUsers,
        CanManageEvents = 40,
        CanManageAssetCommands = 50,
        CanManageDealerAccounts = 60,
        CanViewDealerAccounts,
        CanManageSubAccounts,
        CanSendDeviceCommands = 70,
    }

    /// <summary>
    /// The same names map to different numbers here. CanViewUsers is 30 in AccountPermissions but 0
    /// in this enum, so casting between the two changes meaning.
    /// </summary>
    public enum SystemPermission
    {
        CanViewUsers,
        CanManageUsers,
        CanViewPrimaryAccounts = 3,
        CanManagePrimaryAccounts = 20,
        CanViewConsumerAccounts = 30,
        CanManageConsumerAccounts = 40,
        CanManageEquipmentModels = 60,
        CanManageDeviceModels = 65,
        CanManageOTASoftware = 70,
        CanManageDevices = 75,
        CanAccessDistributorPortal = 80,
        CanAccessManagementPortal = 85,
        CirrusSensorAccess = 90
    }
}
