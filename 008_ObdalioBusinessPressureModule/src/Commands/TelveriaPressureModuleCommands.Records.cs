/*
 * Declares the record type for one over-pressure entry parsed from module replies.
 */
namespace Obdalio.Business.PressureModule.Commands;

partial class TelveriaPressureModuleCommands
{
    public record PMOverPressureRecordItem(float Value_kPa, DateTime DateTime, bool IsDateTimeHave);

}
