/*
 * Enumerations for device kinds and asset kinds, and for result codes that run from OK = 0 to
 * UnableToSaveConfiguration = 7.
 */
namespace Torlalor.PowerCommand.MobileClient.Models
{
    public enum DeviceKind
    {
        Gateway,
        TransferSwitchControl,
        GeneratorSetControl,
        StealthControl,
        MasterControl
    }

    public enum AssetKind
    {
        TransferSwitch,
        GeneratorSet,
        ArrowUnit,
        MasterControl
    }

    public enum AssetExerciseScheduleResultType
    {
        OK,
        EndDateNotSpecified,
        StartDateInPast,
        EndDatePreceedsStartDate,
        ConfigurationNotSupported,
        CommandsDisabledByDevice,
        CommandsDisabledByAccountOwner,
        UnableToSaveConfiguration
    }
}
