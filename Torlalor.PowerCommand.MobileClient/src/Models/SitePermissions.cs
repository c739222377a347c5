/*
 * Site-level permissions. Members without values follow the previous one, so CanExportData is 2
 * and CanManageGatewayAssociationSettings is 31.
 */
namespace Torlalor.PowerCommand.MobileClient.Models
{
    public enum SitePermissions
    {
        CanView,
        CanManage,
        CanExportData,
        CanViewAssets = 20,        
        CanManageAssets = 22,
        CanManageGatewaySoftware = 23,
        CanSendDeviceCommands = 24,
        CanManageEvents = 30,
        CanManageGatewayAssociationSettings,
        CanViewEvents = 32
    }
}
