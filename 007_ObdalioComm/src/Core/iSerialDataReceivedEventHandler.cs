/*
 * Declares a callback signature that receives the XSerialPort raising it.
 */
namespace Obdalio.Comm.Core
{
	public delegate void iSerialDataReceivedEventHandler(XSerialPort sp);
}
