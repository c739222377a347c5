namespace LormeBex.Helper.ResourceData {
    using System;
    using System.Reflection;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppData {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppData() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LormeBex.Helper.ResourceData.AppData", typeof(AppData).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ActiveTransferSwitch_Annunciator {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_Annunciator", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_Control {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_Control", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_Data {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_Data", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_Description {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_Description", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_Events {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_Events", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_FaultReset {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_FaultReset", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_LoadData {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_LoadData", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_Location {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_Location", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_Model {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_Model", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_Nameplate {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_Nameplate", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_SerialNo {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_SerialNo", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_Source1 {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_Source1", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_Source2 {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_Source2", resourceCulture);
            }
        }
        
        internal static string ActiveTransferSwitch_SourceStatus {
            get {
                return ResourceManager.GetString("ActiveTransferSwitch_SourceStatus", resourceCulture);
            }
        }
        
        internal static string AnalogSensorsPage_AnalogSensors {
            get {
                return ResourceManager.GetString("AnalogSensorsPage_AnalogSensors", resourceCulture);
            }
        }
        
        internal static string AnalogSensorsPage_DetailsNA {
            get {
                return ResourceManager.GetString("AnalogSensorsPage_DetailsNA", resourceCulture);
            }
        }
        
        internal static string AppSettings_About {
            get {
                return ResourceManager.GetString("AppSettings_About", resourceCulture);
            }
        }
        
        internal static string AppSettings_TorlalorPrivacyPolicy {
            get {
                return ResourceManager.GetString("AppSettings_TorlalorPrivacyPolicy", resourceCulture);
            }
        }
        
        internal static string AppSettings_DisplayPreferences {
            get {
                return ResourceManager.GetString("AppSettings_DisplayPreferences", resourceCulture);
            }
        }
        
        internal static string AppSettings_MyAccount {
            get {
                return ResourceManager.GetString("AppSettings_MyAccount", resourceCulture);
            }
        }
        
        internal static string AppSettings_Released {
            get {
                return ResourceManager.GetString("AppSettings_Released", resourceCulture);
            }
        }
        
        internal static string AppSettings_Settings {
            get {
                return ResourceManager.GetString("AppSettings_Settings", resourceCulture);
            }
        }
        
        internal static string AppSettings_TC {
            get {
                return ResourceManager.GetString("AppSettings_TC", resourceCulture);
            }
        }
        
        internal static string AppSettings_UOM {
            get {
                return ResourceManager.GetString("AppSettings_UOM", resourceCulture);
            }
        }
        
        internal static string AppSettings_Username {
            get {
                return ResourceManager.GetString("AppSettings_Username", resourceCulture);
            }
        }
        
        internal static string AppSettings_Version {
            get {
                return ResourceManager.GetString("AppSettings_Version", resourceCulture);
            }
        }
        
        internal static string AppSettings_Version_No {
            get {
                return ResourceManager.GetString("AppSettings_Version_No", resourceCulture);
            }
        }
        
        internal static string AssetStatus_AllSites {
            get {
                return ResourceManager.GetString("AssetStatus_AllSites", resourceCulture);
            }
        }
        
        internal static string AssetStatus_Event {
            get {
                return ResourceManager.GetString("AssetStatus_Event", resourceCulture);
            }
        }
        
        internal static string AssetStatus_New {
            get {
                return ResourceManager.GetString("AssetStatus_New", resourceCulture);
            }
        }
        
        internal static string AssetStatus_SiteStatus {
            get {
                return ResourceManager.GetString("AssetStatus_SiteStatus", resourceCulture);
            }
        }
        
        internal static string TorlalorContactDetail_Assistance {
            get {
                return ResourceManager.GetString("TorlalorContactDetail_Assistance", resourceCulture);
            }
        }
        
        internal static string TorlalorContactDetail_ContactTorlalor {
            get {
                return ResourceManager.GetString("TorlalorContactDetail_ContactTorlalor", resourceCulture);
            }
        }
        
        internal static string TorlalorContactDetail_Dealer {
            get {
                return ResourceManager.GetString("TorlalorContactDetail_Dealer", resourceCulture);
            }
        }
        
        internal static string TorlalorContactDetail_Distributor {
            get {
                return ResourceManager.GetString("TorlalorContactDetail_Distributor", resourceCulture);
            }
        }
        
        internal static string TorlalorContactDetail_Email {
            get {
                return ResourceManager.GetString("TorlalorContactDetail_Email", resourceCulture);
            }
        }
        
        internal static string TorlalorContactDetail_LocalDealer {
            get {
                return ResourceManager.GetString("TorlalorContactDetail_LocalDealer", resourceCulture);
            }
        }
        
        internal static string TorlalorContactDetail_Phone {
            get {
                return ResourceManager.GetString("TorlalorContactDetail_Phone", resourceCulture);
            }
        }
        
        internal static string TorlalorPrivacyPolicy_TorlalorPrivacyPolicy {
            get {
                return ResourceManager.GetString("TorlalorPrivacyPolicy_TorlalorPrivacyPolicy", resourceCulture);
            }
        }
        
        internal static string TorlalorPrivacyPolicy_InformationWeCollect {
            get {
                return ResourceManager.GetString("TorlalorPrivacyPolicy_InformationWeCollect", resourceCulture);
            }
        }
        
        internal static string TorlalorPrivacyPolicy_SharingInfo {
            get {
                return ResourceManager.GetString("TorlalorPrivacyPolicy_SharingInfo", resourceCulture);
            }
        }
        
        internal static string TorlalorPrivacyPolicy_Text1 {
            get {
                return ResourceManager.GetString("TorlalorPrivacyPolicy_Text1", resourceCulture);
            }
        }
        
        internal static string TorlalorPrivacyPolicy_Text2 {
            get {
                return ResourceManager.GetString("TorlalorPrivacyPolicy_Text2", resourceCulture);
            }
        }
        
        internal static string TorlalorPrivacyPolicy_Text3 {
            get {
                return ResourceManager.GetString("TorlalorPrivacyPolicy_Text3", resourceCulture);
            }
        }
        
        internal static string DiscreteSensorsPage_DetailsNotAvailable {
            get {
                return ResourceManager.GetString("DiscreteSensorsPage_DetailsNotAvailable", resourceCulture);
            }
        }
        
        internal static string EndUser_10o1 {
            get {
                return ResourceManager.GetString("EndUser_10o1", resourceCulture);
            }
        }
        
        internal static string EndUser_10o2 {
            get {
                return ResourceManager.GetString("EndUser_10o2", resourceCulture);
            }
        }
        
        internal static string EndUser_10o3 {
            get {
                return ResourceManager.GetString("EndUser_10o3", resourceCulture);
            }
        }
        
        internal static string EndUser_4o1 {
            get {
                return ResourceManager.GetString("EndUser_4o1", resourceCulture);
            }
        }
        
        internal static string EndUser_4o2 {
            get {
                return ResourceManager.GetString("EndUser_4o2", resourceCulture);
            }
        }
        
        internal static string EndUser_4o3 {
            get {
                return ResourceManager.GetString("EndUser_4o3", resourceCulture);
            }
        }
        
        internal static string EndUser_5o1 {
            get {
                return ResourceManager.GetString("EndUser_5o1", resourceCulture);
            }
        }
        
        internal static string EndUser_5o2 {
            get {
                return ResourceManager.GetString("EndUser_5o2", resourceCulture);
            }
        }
        
        internal static string EndUser_5o3 {
            get {
                return ResourceManager.GetString("EndUser_5o3", resourceCulture);
            }
        }
        
        internal static string EndUser_5o4 {
            get {
                return ResourceManager.GetString("EndUser_5o4", resourceCulture);
            }
        }
        
        internal static string EndUser_6o1 {
            get {
                return ResourceManager.GetString("EndUser_6o1", resourceCulture);
            }
        }
        
        internal static string EndUser_6o2 {
            get {
                return ResourceManager.GetString("EndUser_6o2", resourceCulture);
            }
        }
        
        internal static string EndUser_6o3 {
            get {
                return ResourceManager.GetString("EndUser_6o3", resourceCulture);
            }
        }
        
        internal static string EndUser_6o4 {
            get {
                return ResourceManager.GetString("EndUser_6o4", resourceCulture);
            }
        }
        
        internal static string EndUser_7o1 {
            get {
                return ResourceManager.GetString("EndUser_7o1", resourceCulture);
            }
        }
        
        internal static string EndUser_7o2 {
            get {
                return ResourceManager.GetString("EndUser_7o2", resourceCulture);
            }
        }
        
        internal static string EndUser_8o1 {
            get {
                return ResourceManager.GetString("EndUser_8o1", resourceCulture);
            }
        }
        
        internal static string EndUser_8o2 {
            get {
                return ResourceManager.GetString("EndUser_8o2", resourceCulture);
            }
        }
        
        internal static string EndUser_8o3 {
            get {
                return ResourceManager.GetString("EndUser_8o3", resourceCulture);
            }
        }
        
        internal static string EndUser_9o1 {
            get {
                return ResourceManager.GetString("EndUser_9o1", resourceCulture);
            }
        }
        
        internal static string EndUser_9o2_1 {
            get {
                return ResourceManager.GetString("EndUser_9o2_1", resourceCulture);
            }
        }
        
        internal static string EndUser_9o2_2 {
            get {
                return ResourceManager.GetString("EndUser_9o2_2", resourceCulture);
            }
        }
        
        internal static string EndUser_9o3 {
            get {
                return ResourceManager.GetString("EndUser_9o3", resourceCulture);
            }
        }
        
        internal static string EndUser_9o4 {
            get {
                return ResourceManager.GetString("EndUser_9o4", resourceCulture);
            }
        }
        
        internal static string EndUser_9o5 {
            get {
                return ResourceManager.GetString("EndUser_9o5", resourceCulture);
            }
        }
        
        internal static string EndUser_Agreement {
            get {
                return ResourceManager.GetString("EndUser_Agreement", resourceCulture);
            }
        }
        
        internal static string EndUser_AgreementText {
            get {
                return ResourceManager.GetString("EndUser_AgreementText", resourceCulture);
            }
        }
        
        internal static string EndUser_Changes {
            get {
                return ResourceManager.GetString("EndUser_Changes", resourceCulture);
            }
        }
        
        internal static string EndUser_DataCollection {
            get {
                return ResourceManager.GetString("EndUser_DataCollection", resourceCulture);
            }
        }
        
        internal static string EndUser_Definitions {
            get {
                return ResourceManager.GetString("EndUser_Definitions", resourceCulture);
            }
        }
        
        internal static string EndUser_Exclusion {
            get {
                return ResourceManager.GetString("EndUser_Exclusion", resourceCulture);
            }
        }
        
        internal static string EndUser_Export {
            get {
                return ResourceManager.GetString("EndUser_Export", resourceCulture);
            }
        }
        
        internal static string EndUser_ExportText {
            get {
                return ResourceManager.GetString("EndUser_ExportText", resourceCulture);
            }
        }
        
        internal static string EndUser_General {
            get {
                return ResourceManager.GetString("EndUser_General", resourceCulture);
            }
        }
        
        internal static string EndUser_Govt {
            get {
                return ResourceManager.GetString("EndUser_Govt", resourceCulture);
            }
        }
        
        internal static string EndUser_GovtLaw {
            get {
                return ResourceManager.GetString("EndUser_GovtLaw", resourceCulture);
            }
        }
        
        internal static string EndUser_GovtLaw13o1 {
            get {
                return ResourceManager.GetString("EndUser_GovtLaw13o1", resourceCulture);
            }
        }
        
        internal static string EndUser_GovtLaw13o2 {
            get {
                return ResourceManager.GetString("EndUser_GovtLaw13o2", resourceCulture);
            }
        }
        
        internal static string EndUser_GovtText {
            get {
                return ResourceManager.GetString("EndUser_GovtText", resourceCulture);
            }
        }
        
        internal static string EndUser_Terms_Condition_Agreement_Version {
            get {
                return ResourceManager.GetString("EndUser_Terms_Condition_Agreement_Version", resourceCulture);
            }
        }
        
        internal static string EndUser_LastModified {
            get {
                return ResourceManager.GetString("EndUser_LastModified", resourceCulture);
            }
        }
        
        internal static string EndUser_Lawful {
            get {
                return ResourceManager.GetString("EndUser_Lawful", resourceCulture);
            }
        }
        
        internal static string EndUser_ProprietaryRights {
            get {
                return ResourceManager.GetString("EndUser_ProprietaryRights", resourceCulture);
            }
        }
        
        internal static string EndUser_Relationship {
            get {
                return ResourceManager.GetString("EndUser_Relationship", resourceCulture);
            }
        }
        
        internal static string EndUser_RelationshipText {
            get {
                return ResourceManager.GetString("EndUser_RelationshipText", resourceCulture);
            }
        }
        
        internal static string EndUser_Requirements {
            get {
                return ResourceManager.GetString("EndUser_Requirements", resourceCulture);
            }
        }
        
        internal static string EndUser_RightsReserved {
            get {
                return ResourceManager.GetString("EndUser_RightsReserved", resourceCulture);
            }
        }
        
        internal static string EndUser_Severability {
            get {
                return ResourceManager.GetString("EndUser_Severability", resourceCulture);
            }
        }
        
        internal static string EndUser_Severability15o1 {
            get {
                return ResourceManager.GetString("EndUser_Severability15o1", resourceCulture);
            }
        }
        
        internal static string EndUser_Severability15o2 {
            get {
                return ResourceManager.GetString("EndUser_Severability15o2", resourceCulture);
            }
        }
        
        internal static string EndUser_Termination {
            get {
                return ResourceManager.GetString("EndUser_Termination", resourceCulture);
            }
        }
        
        internal static string EndUser_Text1 {
            get {
                return ResourceManager.GetString("EndUser_Text1", resourceCulture);
            }
        }
        
        internal static string EndUser_Text2 {
            get {
                return ResourceManager.GetString("EndUser_Text2", resourceCulture);
            }
        }
        
        internal static string EndUser_Text3 {
            get {
                return ResourceManager.GetString("EndUser_Text3", resourceCulture);
            }
        }
        
        internal static string EndUser_Text4 {
            get {
                return ResourceManager.GetString("EndUser_Text4", resourceCulture);
            }
        }
        
        internal static string EndUser_Text5 {
            get {
                return ResourceManager.GetString("EndUser_Text5", resourceCulture);
            }
        }
        
        internal static string EndUser_Text6 {
            get {
                return ResourceManager.GetString("EndUser_Text6", resourceCulture);
            }
        }
        
        internal static string EndUser_Text7 {
            get {
                return ResourceManager.GetString("EndUser_Text7", resourceCulture);
            }
        }
        
        internal static string EndUser_Text8 {
            get {
                return ResourceManager.GetString("EndUser_Text8", resourceCulture);
            }
        }

        internal static string EndUser_Text9 {
            get {
                return ResourceManager.GetString("EndUser_Text9", resourceCulture);
            }
        }

        internal static string EndUser_Warranty {
            get {
                return ResourceManager.GetString("EndUser_Warranty", resourceCulture);
            }
        }
        
        internal static string FaultsPage_Faults {
            get {
                return ResourceManager.GetString("FaultsPage_Faults", resourceCulture);
            }
        }
        
        internal static string FaultsPage_NoSitesInFault {
            get {
                return ResourceManager.GetString("FaultsPage_NoSitesInFault", resourceCulture);
            }
        }
        
        internal static string GeneratorSetAck_Acknowledged {
            get {
                return ResourceManager.GetString("GeneratorSetAck_Acknowledged", resourceCulture);
            }
        }
        
        internal static string GeneratorSetAck_NoAcknowledgedNotifications {
            get {
                return ResourceManager.GetString("GeneratorSetAck_NoAcknowledgedNotifications", resourceCulture);
            }
        }
        
        internal static string GeneratorSetNotificationsView_Acknowledge {
            get {
                return ResourceManager.GetString("GeneratorSetNotificationsView_Acknowledge", resourceCulture);
            }
        }
        
        internal static string GenSetAlternatorview_L1 {
            get {
                return ResourceManager.GetString("GenSetAlternatorview_L1", resourceCulture);
            }
        }
        
        internal static string GenSetAlternatorview_L2 {
            get {
                return ResourceManager.GetString("GenSetAlternatorview_L2", resourceCulture);
            }
        }
        
        internal static string GenSetAlternatorview_L3 {
            get {
                return ResourceManager.GetString("GenSetAlternatorview_L3", resourceCulture);
            }
        }
        
        internal static string GenSets_Alternator {
            get {
                return ResourceManager.GetString("GenSets_Alternator", resourceCulture);
            }
        }
        
        internal static string GenSets_Annunciator {
            get {
                return ResourceManager.GetString("GenSets_Annunciator", resourceCulture);
            }
        }
        
        internal static string GenSets_Control {
            get {
                return ResourceManager.GetString("GenSets_Control", resourceCulture);
            }
        }
        
        internal static string GenSets_Data {
            get {
                return ResourceManager.GetString("GenSets_Data", resourceCulture);
            }
        }
        
        internal static string GenSets_Description {
            get {
                return ResourceManager.GetString("GenSets_Description", resourceCulture);
            }
        }
        
        internal static string GenSets_Engine {
            get {
                return ResourceManager.GetString("GenSets_Engine", resourceCulture);
            }
        }
        
        internal static string GenSets_Events {
            get {
                return ResourceManager.GetString("GenSets_Events", resourceCulture);
            }
        }
        
        internal static string GenSets_FaultReset {
            get {
                return ResourceManager.GetString("GenSets_FaultReset", resourceCulture);
            }
        }
        
        internal static string GenSets_Location {
            get {
                return ResourceManager.GetString("GenSets_Location", resourceCulture);
            }
        }
        
        internal static string GenSets_Model {
            get {
                return ResourceManager.GetString("GenSets_Model", resourceCulture);
            }
        }
        
        internal static string GenSets_Nameplate {
            get {
                return ResourceManager.GetString("GenSets_Nameplate", resourceCulture);
            }
        }
        
        internal static string GenSets_SerialNo {
            get {
                return ResourceManager.GetString("GenSets_SerialNo", resourceCulture);
            }
        }
        
        internal static string LoginPage_SignIn {
            get {
                return ResourceManager.GetString("LoginPage_SignIn", resourceCulture);
            }
        }
        
        internal static string LoginPage_Version {
            get {
                return ResourceManager.GetString("LoginPage_Version", resourceCulture);
            }
        }
        
        internal static string NoFaultPage_NoFault {
            get {
                return ResourceManager.GetString("NoFaultPage_NoFault", resourceCulture);
            }
        }
        
        internal static string NoFaultPage_NoFaultsToDiagnose {
            get {
                return ResourceManager.GetString("NoFaultPage_NoFaultsToDiagnose", resourceCulture);
            }
        }
        
        internal static string SingleSiteAssets_Assets {
            get {
                return ResourceManager.GetString("SingleSiteAssets_Assets", resourceCulture);
            }
        }
        
        internal static string SingleSiteAssets_DetailsNotAvailable {
            get {
                return ResourceManager.GetString("SingleSiteAssets_DetailsNotAvailable", resourceCulture);
            }
        }
        
        internal static string SingleSiteAssets_Events {
            get {
                return ResourceManager.GetString("SingleSiteAssets_Events", resourceCulture);
            }
        }
        
        internal static string SingleSiteAssets_Sensors {
            get {
                return ResourceManager.GetString("SingleSiteAssets_Sensors", resourceCulture);
            }
        }
        
        internal static string SingleSiteAssets_SensorsData {
            get {
                return ResourceManager.GetString("SingleSiteAssets_SensorsData", resourceCulture);
            }
        }
        
        internal static string SingleSiteAssets_ShowOnMap {
            get {
                return ResourceManager.GetString("SingleSiteAssets_ShowOnMap", resourceCulture);
            }
        }
        
        internal static string SiteAcknowledged_Acknowledged {
            get {
                return ResourceManager.GetString("SiteAcknowledged_Acknowledged", resourceCulture);
            }
        }
        
        internal static string SiteAcknowledged_At {
            get {
                return ResourceManager.GetString("SiteAcknowledged_At", resourceCulture);
            }
        }
        
        internal static string SiteAcknowledged_EventCode {
            get {
                return ResourceManager.GetString("SiteAcknowledged_EventCode", resourceCulture);
            }
        }
        
        internal static string SiteAcknowledged_NoAcknowledgedNotifications {
            get {
                return ResourceManager.GetString("SiteAcknowledged_NoAcknowledgedNotifications", resourceCulture);
            }
        }
        
        internal static string SiteNewNotifications_New {
            get {
                return ResourceManager.GetString("SiteNewNotifications_New", resourceCulture);
            }
        }
        
        internal static string SiteNewNotifications_YouHaveNoNewNotifications {
            get {
                return ResourceManager.GetString("SiteNewNotifications_YouHaveNoNewNotifications", resourceCulture);
            }
        }
        
        internal static string SwitchLoadData_LoadData {
            get {
                return ResourceManager.GetString("SwitchLoadData_LoadData", resourceCulture);
            }
        }
        
        internal static string UnitOfMeasure_Imperial {
            get {
                return ResourceManager.GetString("UnitOfMeasure_Imperial", resourceCulture);
            }
        }
        
        internal static string UnitOfMeasure_Metric {
            get {
                return ResourceManager.GetString("UnitOfMeasure_Metric", resourceCulture);
            }
        }
        
        internal static string WarningPage_NoSitesInWarning {
            get {
                return ResourceManager.GetString("WarningPage_NoSitesInWarning", resourceCulture);
            }
        }
        
        internal static string WarningPage_Warnings {
            get {
                return ResourceManager.GetString("WarningPage_Warnings", resourceCulture);
            }
        }
        
        internal static string Menu_AllSites {
            get {
                return ResourceManager.GetString("Menu_AllSites", resourceCulture);
            }
        }
        
        internal static string Menu_ContactTorlalor {
            get {
                return ResourceManager.GetString("Menu_ContactTorlalor", resourceCulture);
            }
        }
        
        internal static string Menu_Settings {
            get {
                return ResourceManager.GetString("Menu_Settings", resourceCulture);
            }
        }
        
        internal static string Menu_SignOff {
            get {
                return ResourceManager.GetString("Menu_SignOff", resourceCulture);
            }
        }
        
        internal static string Menu_SiteStatus {
            get {
                return ResourceManager.GetString("Menu_SiteStatus", resourceCulture);
            }
        }
        
        internal static string AppSettings_T_C {
            get {
                return ResourceManager.GetString("AppSettings_T_C", resourceCulture);
            }
        }
        
        internal static string NoInternetConnection {
            get {
                return ResourceManager.GetString("NoInternetConnection", resourceCulture);
            }
        }
        
        internal static string Release_Date {
            get {
                return ResourceManager.GetString("Release_Date", resourceCulture);
            }
        }
        
        internal static string Privacy_Policy {
            get {
                return ResourceManager.GetString("Privacy_Policy", resourceCulture);
            }
        }
        
        internal static string Contact {
            get {
                return ResourceManager.GetString("Contact", resourceCulture);
            }
        }
        
        internal static string UnKnown {
            get {
                return ResourceManager.GetString("UnKnown", resourceCulture);
            }
        }
        
        internal static string Updated_at {
            get {
                return ResourceManager.GetString("Updated_at", resourceCulture);
            }
        }
        
        internal static string SignOff_Confirmation {
            get {
                return ResourceManager.GetString("SignOff_Confirmation", resourceCulture);
            }
        }
        
        internal static string SignOff_Message {
            get {
                return ResourceManager.GetString("SignOff_Message", resourceCulture);
            }
        }
        
        internal static string SignOff {
            get {
                return ResourceManager.GetString("SignOff", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string Language_Confirmation {
            get {
                return ResourceManager.GetString("Language_Confirmation", resourceCulture);
            }
        }
        
        internal static string Language_Setting_Message {
            get {
                return ResourceManager.GetString("Language_Setting_Message", resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        internal static string Pending {
            get {
                return ResourceManager.GetString("Pending", resourceCulture);
            }
        }
        
        internal static string Stopped {
            get {
                return ResourceManager.GetString("Stopped", resourceCulture);
            }
        }
        
        internal static string Warm_Up {
            get {
                return ResourceManager.GetString("Warm_Up", resourceCulture);
            }
        }
        
        internal static string CoolDown_At_Rated {
            get {
                return ResourceManager.GetString("CoolDown_At_Rated", resourceCulture);
            }
        }
        
        internal static string CoolDown_At_Idle {
            get {
                return ResourceManager.GetString("CoolDown_At_Idle", resourceCulture);
            }
        }
        
        internal static string Offline {
            get {
                return ResourceManager.GetString("Offline", resourceCulture);
            }
        }
        
        internal static string To_Send_a {
            get {
                return ResourceManager.GetString("To_Send_a", resourceCulture);
            }
        }
        
        internal static string Command_To {
            get {
                return ResourceManager.GetString("Command_To", resourceCulture);
            }
        }
        
        internal static string Enter_Passcode {
            get {
                return ResourceManager.GetString("Enter_Passcode", resourceCulture);
            }
        }
        
        internal static string Enter {
            get {
                return ResourceManager.GetString("Enter", resourceCulture);
            }
        }
        
        internal static string Send_Fault_Reset_Command {
            get {
                return ResourceManager.GetString("Send_Fault_Reset_Command", resourceCulture);
            }
        }
        
        internal static string Send {
            get {
                return ResourceManager.GetString("Send", resourceCulture);
            }
        }
        
        internal static string Welcome_Message {
            get {
                return ResourceManager.GetString("Welcome_Message", resourceCulture);
            }
        }
        
        internal static string Show_Message_Again {
            get {
                return ResourceManager.GetString("Show_Message_Again", resourceCulture);
            }
        }
        
        internal static string Dont_Show_Again {
            get {
                return ResourceManager.GetString("Dont_Show_Again", resourceCulture);
            }
        }
        
        internal static string New_Notification_Message1 {
            get {
                return ResourceManager.GetString("New_Notification_Message1", resourceCulture);
            }
        }
        
        internal static string New_Notification_Message2 {
            get {
                return ResourceManager.GetString("New_Notification_Message2", resourceCulture);
            }
        }
        
        internal static string Got_It {
            get {
                return ResourceManager.GetString("Got_It", resourceCulture);
            }
        }
        
        internal static string Notification_Message1 {
            get {
                return ResourceManager.GetString("Notification_Message1", resourceCulture);
            }
        }
        
        internal static string Notification_Message2 {
            get {
                return ResourceManager.GetString("Notification_Message2", resourceCulture);
            }
        }
        
        internal static string Notification_Message3 {
            get {
                return ResourceManager.GetString("Notification_Message3", resourceCulture);
            }
        }
        
        internal static string Notification_Message4 {
            get {
                return ResourceManager.GetString("Notification_Message4", resourceCulture);
            }
        }
        
        internal static string Notification_Message5 {
            get {
                return ResourceManager.GetString("Notification_Message5", resourceCulture);
            }
        }
        
        internal static string Try_Again {
            get {
                return ResourceManager.GetString("Try_Again", resourceCulture);
            }
        }
        
        internal static string Passcode_Error {
            get {
                return ResourceManager.GetString("Passcode_Error", resourceCulture);
            }
        }
        
        internal static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }
        
        internal static string Passcode {
            get {
                return ResourceManager.GetString("Passcode", resourceCulture);
            }
        }
        
        internal static string Call {
            get {
                return ResourceManager.GetString("Call", resourceCulture);
            }
        }
        
        internal static string Language_Setting {
            get {
                return ResourceManager.GetString("Language_Setting", resourceCulture);
            }
        }
        
        internal static string Preferred_Account {
            get {
                return ResourceManager.GetString("Preferred_Account", resourceCulture);
            }
        }
        
        internal static string LoginPage_EmployeeSignIn {
            get {
                return ResourceManager.GetString("LoginPage_EmployeeSignIn", resourceCulture);
            }
        }
        
        internal static string Password_Reset_Login_Again {
            get {
                return ResourceManager.GetString("Password_Reset_Login_Again", resourceCulture);
            }
        }
        
        internal static string Password_Reset_Successfull {
            get {
                return ResourceManager.GetString("Password_Reset_Successfull", resourceCulture);
            }
        }
        
        internal static string Duration {
            get {
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }
        
        internal static string EndDate {
            get {
                return ResourceManager.GetString("EndDate", resourceCulture);
            }
        }
        
        internal static string EndDateAlert {
            get {
                return ResourceManager.GetString("EndDateAlert", resourceCulture);
            }
        }
        
        internal static string ExerciseScheduler {
            get {
                return ResourceManager.GetString("ExerciseScheduler", resourceCulture);
            }
        }
        
        internal static string NoExerciseScheduled {
            get {
                return ResourceManager.GetString("NoExerciseScheduled", resourceCulture);
            }
        }
        
        internal static string NotSet {
            get {
                return ResourceManager.GetString("NotSet", resourceCulture);
            }
        }
        
        internal static string Recurrence {
            get {
                return ResourceManager.GetString("Recurrence", resourceCulture);
            }
        }
        
        internal static string SaveSelection {
            get {
                return ResourceManager.GetString("SaveSelection", resourceCulture);
            }
        }
        
        internal static string ScheduleActive {
            get {
                return ResourceManager.GetString("ScheduleActive", resourceCulture);
            }
        }
        
        internal static string ScheduleDate {
            get {
                return ResourceManager.GetString("ScheduleDate", resourceCulture);
            }
        }
        
        internal static string ScheduleNotSet {
            get {
                return ResourceManager.GetString("ScheduleNotSet", resourceCulture);
            }
        }
        
        internal static string SchedulerAlert {
            get {
                return ResourceManager.GetString("SchedulerAlert", resourceCulture);
            }
        }
        
        internal static string SchuduledSaved {
            get {
                return ResourceManager.GetString("SchuduledSaved", resourceCulture);
            }
        }
        
        internal static string SchueduleSaveError {
            get {
                return ResourceManager.GetString("SchueduleSaveError", resourceCulture);
            }
        }
        
        internal static string StartDate {
            get {
                return ResourceManager.GetString("StartDate", resourceCulture);
            }
        }
        
        internal static string StartDateAlert {
            get {
                return ResourceManager.GetString("StartDateAlert", resourceCulture);
            }
        }
        
        internal static string Disabled {
            get {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }
        
        internal static string hrs {
            get {
                return ResourceManager.GetString("hrs", resourceCulture);
            }
        }
        
        internal static string Mins {
            get {
                return ResourceManager.GetString("Mins", resourceCulture);
            }
        }
        
        internal static string Biweekly {
            get {
                return ResourceManager.GetString("Biweekly", resourceCulture);
            }
        }
        
        internal static string Daily {
            get {
                return ResourceManager.GetString("Daily", resourceCulture);
            }
        }
        
        internal static string Monthly {
            get {
                return ResourceManager.GetString("Monthly", resourceCulture);
            }
        }
        
        internal static string OneTime {
            get {
                return ResourceManager.GetString("OneTime", resourceCulture);
            }
        }
        
        internal static string Weekly {
            get {
                return ResourceManager.GetString("Weekly", resourceCulture);
            }
        }
        
        internal static string Disable {
            get {
                return ResourceManager.GetString("Disable", resourceCulture);
            }
        }
        
        internal static string Enable {
            get {
                return ResourceManager.GetString("Enable", resourceCulture);
            }
        }
        
        internal static string Now {
            get {
                return ResourceManager.GetString("Now", resourceCulture);
            }
        }
        
        internal static string Notifications {
            get {
                return ResourceManager.GetString("Notifications", resourceCulture);
            }
        }
        
        internal static string StartTime {
            get {
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }
        
        internal static string ArrowExerciseSchedulerMessage {
            get {
                return ResourceManager.GetString("ArrowExerciseSchedulerMessage", resourceCulture);
            }
        }
        
        internal static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        internal static string Select_Day {
            get {
                return ResourceManager.GetString("Select_Day", resourceCulture);
            }
        }
        
        internal static string Select_Time {
            get {
                return ResourceManager.GetString("Select_Time", resourceCulture);
            }
        }
        
        internal static string The_exercise_will_repeat {
            get {
                return ResourceManager.GetString("The_exercise_will_repeat", resourceCulture);
            }
        }
        
        internal static string Connected_To {
            get {
                return ResourceManager.GetString("Connected_To", resourceCulture);
            }
        }
        
        internal static string Engine_Run_Time {
            get {
                return ResourceManager.GetString("Engine_Run_Time", resourceCulture);
            }
        }
        
        internal static string Last_Service_Date {
            get {
                return ResourceManager.GetString("Last_Service_Date", resourceCulture);
            }
        }
        
        internal static string Maintenance {
            get {
                return ResourceManager.GetString("Maintenance", resourceCulture);
            }
        }
        
        internal static string Maintenance_Message {
            get {
                return ResourceManager.GetString("Maintenance_Message", resourceCulture);
            }
        }
        
        internal static string Owners_Manual_Message {
            get {
                return ResourceManager.GetString("Owners_Manual_Message", resourceCulture);
            }
        }
        
        internal static string Standby_Status {
            get {
                return ResourceManager.GetString("Standby_Status", resourceCulture);
            }
        }
        
        internal static string Never {
            get {
                return ResourceManager.GetString("Never", resourceCulture);
            }
        }
        
        internal static string BiMonthly {
            get {
                return ResourceManager.GetString("BiMonthly", resourceCulture);
            }
        }
        
        internal static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }
        
        internal static string Monday {
            get {
                return ResourceManager.GetString("Monday", resourceCulture);
            }
        }
        
        internal static string Repeat {
            get {
                return ResourceManager.GetString("Repeat", resourceCulture);
            }
        }
        
        internal static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }
        
        internal static string Sunday {
            get {
                return ResourceManager.GetString("Sunday", resourceCulture);
            }
        }

        internal static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }
        internal static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday", resourceCulture);
            }
        }
        
        internal static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        internal static string Last_Completed_Exercise {
            get {
                return ResourceManager.GetString("Last_Completed_Exercise", resourceCulture);
            }
        }
        
        internal static string Last_Completed_Exercise_Not_Available {
            get {
                return ResourceManager.GetString("Last_Completed_Exercise_Not_Available", resourceCulture);
            }
        }
        
        internal static string Confirmation_Message {
            get {
                return ResourceManager.GetString("Confirmation_Message", resourceCulture);
            }
        }
        
        internal static string Start_Generator_with_No_load {
            get {
                return ResourceManager.GetString("Start_Generator_with_No_load", resourceCulture);
            }
        }
        
        internal static string Generator_Power {
            get {
                return ResourceManager.GetString("Generator_Power", resourceCulture);
            }
        }
        
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        internal static string Utility_Power {
            get {
                return ResourceManager.GetString("Utility_Power", resourceCulture);
            }
        }
        
        internal static string Arrow {
            get {
                return ResourceManager.GetString("Arrow", resourceCulture);
            }
        }
        
        internal static string Cirrus {
            get {
                return ResourceManager.GetString("Cirrus", resourceCulture);
            }
        }
        
        internal static string Enabled {
            get {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }
        
        internal static string gensetstatus_Cooldown {
            get {
                return ResourceManager.GetString("gensetstatus_Cooldown", resourceCulture);
            }
        }
        
        internal static string gensetstatus_Cranking {
            get {
                return ResourceManager.GetString("gensetstatus_Cranking", resourceCulture);
            }
        }
        
        internal static string gensetstatus_Exercising {
            get {
                return ResourceManager.GetString("gensetstatus_Exercising", resourceCulture);
            }
        }
        
        internal static string gensetstatus_Fault {
            get {
                return ResourceManager.GetString("gensetstatus_Fault", resourceCulture);
            }
        }
        
        internal static string gensetstatus_Stopped {
            get {
                return ResourceManager.GetString("gensetstatus_Stopped", resourceCulture);
            }
        }
        
        internal static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        internal static string NA {
            get {
                return ResourceManager.GetString("NA", resourceCulture);
            }
        }
        
        internal static string Shutdown {
            get {
                return ResourceManager.GetString("Shutdown", resourceCulture);
            }
        }
        
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        internal static string Arrow_Start_Confirmation {
            get {
                return ResourceManager.GetString("Arrow_Start_Confirmation", resourceCulture);
            }
        }
        
        internal static string Stop_Exercise {
            get {
                return ResourceManager.GetString("Stop_Exercise", resourceCulture);
            }
        }
        
        internal static string Exercise_Now {
            get {
                return ResourceManager.GetString("Exercise_Now", resourceCulture);
            }
        }
        
        internal static string Engine {
            get {
                return ResourceManager.GetString("Engine", resourceCulture);
            }
        }
        
        internal static string Run_Time {
            get {
                return ResourceManager.GetString("Run_Time", resourceCulture);
            }
        }
        
        internal static string Download_App {
            get {
                return ResourceManager.GetString("Download_App", resourceCulture);
            }
        }
        
        internal static string Download_App_Message {
            get {
                return ResourceManager.GetString("Download_App_Message", resourceCulture);
            }
        }
        
        internal static string Download_App_Title {
            get {
                return ResourceManager.GetString("Download_App_Title", resourceCulture);
            }
        }
        
        internal static string ColaUserLoginFailMessage {
            get {
                return ResourceManager.GetString("ColaUserLoginFailMessage", resourceCulture);
            }
        }
        
        internal static string No_Preferred_Selected {
            get {
                return ResourceManager.GetString("No_Preferred_Selected", resourceCulture);
            }
        }
        
        internal static string Utility_Data {
            get {
                return ResourceManager.GetString("Utility_Data", resourceCulture);
            }
        }
        
        internal static string System_Data {
            get {
                return ResourceManager.GetString("System_Data", resourceCulture);
            }
        }
        
        internal static string Transfer_Switch_Send {
            get {
                return ResourceManager.GetString("Transfer_Switch_Send", resourceCulture);
            }
        }
        
        internal static string Command {
            get {
                return ResourceManager.GetString("Command", resourceCulture);
            }
        }
        
        internal static string Annunciator_Unavailable_Update {
            get {
                return ResourceManager.GetString("Annunciator_Unavailable_Update", resourceCulture);
            }
        }
        
        internal static string Not_Set {
            get {
                return ResourceManager.GetString("Not_Set", resourceCulture);
            }
        }
        
        internal static string Action_Not_Authorized {
            get {
                return ResourceManager.GetString("Action_Not_Authorized", resourceCulture);
            }
        }
        
        internal static string AMF_Not_Available {
            get {
                return ResourceManager.GetString("AMF_Not_Available", resourceCulture);
            }
        }
        
        internal static string Connection_Available {
            get {
                return ResourceManager.GetString("Connection_Available", resourceCulture);
            }
        }
        
        internal static string No_Network {
            get {
                return ResourceManager.GetString("No_Network", resourceCulture);
            }
        }
        
        internal static string Change_Preferred_Account {
            get {
                return ResourceManager.GetString("Change_Preferred_Account", resourceCulture);
            }
        }
        
        internal static string Confirmation {
            get {
                return ResourceManager.GetString("Confirmation", resourceCulture);
            }
        }
        
        internal static string Change_Language_Preference {
            get {
                return ResourceManager.GetString("Change_Language_Preference", resourceCulture);
            }
        }
    }
}
