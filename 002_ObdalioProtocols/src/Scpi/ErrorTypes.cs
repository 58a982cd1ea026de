namespace Obdalio.Protocols.Scpi
{
    /// <summary>
    /// Values are negative error numbers in the style of SCPI error codes.
    /// </summary>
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
    }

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

    public enum ErrorType
    {
        CommandError,
        ExecutionError,
        DeviceSpecificError,
        QueryError,
    }
}
