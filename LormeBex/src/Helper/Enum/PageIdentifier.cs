/*
 * Lists identifiers for app pages: transfer switch, generator set, site, sensor, settings and
 * status pages.
 */
namespace LormeBex.Helper.Enum
{

    public enum PageIdentifier
    {
        /// <summary>
        /// Default is value 0, so an unset PageIdentifier equals Default.
        /// </summary>
        Default,
        ActiveTransferSwitch,
        ActiveTransferSwitchData,
        ActiveTransferSwitchEvents,
        ActiveTransferSwitchNamePlate,
        AppSettings,
        Asset,
        AssetStatus,
        TorlalorContactDetail,
        TorlalorPrivacyPolicy,
        EndUserLicenseAgreement,
        ExerciseScheduler,
        GeneratorSetEngine,
        GeneratorSetAlternator,
        GeneratorSetAnnunciator,
        GeneratorSetAcknowledged,
        GeneratorSetNotifications,
        GenSetData,
        GenSetEvents,
        GenSetMaintenance,
        GenSetNamePlate,
        /// <summary>
        /// The Switch* members cover load, source, status, annunciator and notification views.
        /// </summary>
        SwitchLoadData,
        SwitchSource1,
        SwitchSource2,
        SwitchSourceStatus,
        SwitchAnnunciator,
        SwitchNotifications,
        SwitchAcknowledged,
        Sensor,
        SingleSiteAssets,
        SingleSiteAssetsDetails,
        SingleSiteAssetsEvents,
        SingleSiteAssetsSensors,
        UnitsOfMeasure,
        GeneratorSet,
        /// <summary>
        /// The four status pages (faults, warnings, no faults, offline) are listed together.
        /// </summary>
        FaultsPage,
        WarningPage,
        NoFaultsPage,
        OfflinePage,
        SiteNewNotificationsPage,
        SiteAcknowledgedPage,
        AnalogSensorsPage,
        DiscreteSensorsPage,
        PreferredAccount
    }
}
