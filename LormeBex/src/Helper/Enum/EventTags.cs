namespace LormeBex.Helper.Enum
{
    /// <summary>
    /// Analytics event names, each paired with an EventActions value when sent.
    /// </summary>
    public enum EventTags
    {
        /// <summary>
        /// Event tag when app first time open
        /// </summary>
        EVENT_OPEN_APP,

        EVENT_LOGIN_USER,

        EVENT_SIGNOFF_USER,

        EVENT_LOGIN_USER_PASSWORD_RESET_USER__TYPE_TORLALOR,

        EVENT_ACTION_SETTINGS__CHANGE_PREFERRED_PACCOUNT,

        EVENT_ACTION_SETTINGS__CHANGE_LANGUAGE,

        EVENT_ACTION_SETTINGS__CHANGE_UOM,

        //EVENT USE TO LOG Command Events
        EVENT_COMMAND_ATS,

        EVENT_COMMAND_GENSET,

        EVENT_COMMAND_ARROW,

        //EVENT did when user actions
        EVENT_ACTION_NOTIFICATION,

        EVENT_ACTION_CONTACT,

        EVENT_ACTION_LOAD_DATA,

        EVENT_ACTION_EXERCISE_SCHEDULE_SAVE,

        EVENT_ACTION_EXERCISE_SCHEDULE_SAVE__ARROW,

        EVENT_ACTION_EXERCISE_SCHEDULE_NOW__ARROW,

        EVENT_ACTION_SET_STANDBY__ARROW
    }
}
