/*
 * Names SCPI error codes, grouped into command, execution, device-specific and query enums by
 * their negative ranges, with ErrorType naming the four groups. Many members are aliases sharing
 * one value, and ToString on such a value may return any of its names, so compare values, not
 * names.
 */
namespace Obdalio.Protocols.Scpi
{
    public enum CommandError : int
    {
        Invalid_parameter = -101,
        Parameter_not_allowed = -108,
        Missing_parameter = -109,
        Command_header_error = -110,
        Command_address_error = -111,
        Numeric_overflow = -123,
        Access_not_allowed = -131,
        Incorrect_password = -132,

        // Names the command sets use: aliases share the member they name; new codes follow SCPI
        // (-131 is taken here, so the generic suffix error -130 stands for an invalid suffix).
        InvalidCharacter = Invalid_parameter,
        INVALID_CHARACTER = Invalid_parameter,
        parameter_not_allowed = Parameter_not_allowed,
        MissingParameter = Missing_parameter,
        missing_parameter = Missing_parameter,
        Emissingpara = Missing_parameter,
        Data_type_error = -104,
        UndefinedHeader = -113,
        InvalidSuffix = -130,
        /// <summary>
        /// The -220 to -224 codes here also appear in ExecutionError, so a raw code in that range
        /// casts to either enum.
        /// </summary>
        BadParameters = -220,
        Eparaterr = BadParameters,
        Esetting = -221,
        ExecutionOutOfRange = -222,
        Illegal_command_parameter = -224,
        illegal_parameter_value = Illegal_command_parameter,
    }

    /// <summary>
    /// SCPI execution errors (-200..-299); aliases share the member they name.
    /// </summary>
    public enum ExecutionError : int
    {
        Execution_error = -200,
        ExecutionError = Execution_error,
        EXECUTION_ERROR = Execution_error,
        CommandFailed = Execution_error,
        command_not_executed = Execution_error,
        AccessDenial = -203,
        // Busy: another operation is running (SCPI "init ignored").
        ExecutionINOperation = -213,
        SettingsConflict = -221,
        settings_conflict = SettingsConflict,
        DataOutOfRange = -222,
        Execution_data_out_of_range = DataOutOfRange,
        OutOfRange = DataOutOfRange,
        Parameter_out_of_range = DataOutOfRange,
        InvalidParameter = -224,
        Parameter_not_allowed = InvalidParameter,
        CantSetParameter = InvalidParameter,
        HardwareError = -240,
        Hardware_error = HardwareError,
        HardwareMissing = -241,
        Hardware_missing = HardwareMissing,
        FileNameNotFound = -256,
    }

    /// <summary>
    /// SCPI query errors (-400..-499).
    /// </summary>
    public enum QueryError : int
    {
        /// <summary>
        /// Query errors step by 10 from -400 to -440.
        /// </summary>
        Query_error = -400,
        Query_interrupted = -410,
        Query_unterminated = -420,
        Query_deadlocked = -430,
        Query_unterminated_after_indefinite_response = -440,
    }

    /// <summary>
    /// Codes from -300 to -365, with gaps between groups such as -321 to -330.
    /// </summary>
    public enum DeviceSpecificError : int
    {
        Device_specific_error = -300,
        System_error = -310,
        Memory_error = -311,
        PUD_memory_lost = -312,
        Calibration_memory_lost = -313,
        Save_recall_memory_lost = -314,
        Configuration_memory_lost = -315,
        Storage_fault = -320,
        Out_of_memory = -321,
        Selftest_failed = -330,
        Calibration_failed = -340,
        Queue_overflow = -350,
        Communication_error = -360,
        Parity_error_in_program_message = -361,
        Framing_error_in_program_message = -362,
        Input_buffer_overrun = -363,
        Time_out_error = -365,
    }

    /// <summary>
    /// The groups are implicitly 0 to 3 in declaration order and carry no link to the code ranges
    /// of the enums they name.
    /// </summary>
    public enum ErrorType
    {
        CommandError,
        ExecutionError,
        DeviceSpecificError,
        QueryError,
    }
}
