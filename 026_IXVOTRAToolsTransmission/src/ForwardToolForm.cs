/*
 * Bridges two serial ports from a small Windows Forms window. Open uses the chosen names and one
 * baud rate for both ports and starts a background thread that polls each port and copies any
 * waiting bytes to the other one. The button toggles between Open and CloseBridge depending on
 * whether _Pc is null. Closing either port, from the button or when the form closes, ends the
 * polling loop because the loop checks IsOpen on both ports.
 */
using System;
using System.Drawing;
using System.IO.Ports;

namespace IXVOTRA.Tools.Transmission
{
    /// <summary>
    /// Serial bridge: bytes received on the PC port go out on the device port (controller or
    /// module) and back, until closed. Port names can be picked or typed.
    /// </summary>
    public class ForwardToolForm : Form
    {
        private readonly ComboBox _PcPort = new ComboBox();
        private readonly ComboBox _DevicePort = new ComboBox();
        private readonly ComboBox _BaudRate = new ComboBox();
        private readonly Button _OpenButton = new Button { Text = "Open" };
        private readonly Label _Status = new Label { AutoSize = true };
        private SerialPort? _Pc;
        private SerialPort? _Device;

        public ForwardToolForm()
        {
            Text = "Forward tool";
            ClientSize = new Size(360, 170);
            // Both port lists are filled from the same set of names. The first two names found
            // become the default PC and device ports.
            string[] ports = SerialPort.GetPortNames();
            _PcPort.Items.AddRange(ports);
            _DevicePort.Items.AddRange(ports);
            _BaudRate.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200" });
            _BaudRate.Text = "115200";
            if (ports.Length > 0) _PcPort.Text = ports[0];
            if (ports.Length > 1) _DevicePort.Text = ports[1];
            AddRow("PC port", _PcPort, 12);
            AddRow("Device port", _DevicePort, 44);
            AddRow("Baud rate", _BaudRate, 76);
            _OpenButton.SetBounds(110, 108, 100, 26);
            _Status.Location = new Point(12, 142);
            // A null _Pc marks the bridge as closed, so the same button both opens and closes it.
            _OpenButton.Click += (s, e) => { if (_Pc == null) Open(); else CloseBridge(); };
            Controls.Add(_OpenButton);
            Controls.Add(_Status);
            // Closing the ports when the form closes lets the background loop see IsOpen go false
            // and exit.
            FormClosed += (s, e) => CloseBridge();
        }

        private void AddRow(string text, ComboBox box, int top)
        {
            Controls.Add(new Label { Text = text, Location = new Point(12, top + 4), AutoSize = true });
            box.SetBounds(110, top, 230, 24);
            Controls.Add(box);
        }

        private void Open()
        {
            try
            {
                // Text that is not numeric makes int.Parse throw. The catch then shows the
                // exception message in the status label.
                int baudRate = int.Parse(_BaudRate.Text);
                _Pc = OpenPort(_PcPort.Text, baudRate);
                // If the device port fails to open, the PC port is already open. The catch closes
                // it through CloseBridge.
                _Device = OpenPort(_DevicePort.Text, baudRate);
                // The thread captures these locals, so it keeps working with the same port objects
                // after CloseBridge sets the fields to null.
                SerialPort pc = _Pc, device = _Device;
                // Polled: Mono raises no DataReceived.
                new Thread(() =>
                {
                    while (pc.IsOpen && device.IsOpen)
                    {
                        // The single & evaluates both transfers on each pass, so both directions
                        // are serviced. The thread sleeps 5 ms only when neither direction moved
                        // any data.
                        if (!Pass(pc, device) & !Pass(device, pc)) Thread.Sleep(5);
                    }
                }) { IsBackground = true }.Start();
                _OpenButton.Text = "Close";
                _Status.Text = $"Forwarding {_Pc.PortName} <-> {_Device.PortName}";
            }
            catch (Exception ex)
            {
                CloseBridge();
                _Status.Text = ex.Message;
            }
        }

        private static SerialPort OpenPort(string name, int baudRate)
        {
            // The port is opened as 8 data bits, no parity and one stop bit. Trim removes spaces
            // around a typed name.
            var port = new SerialPort(name.Trim(), baudRate, Parity.None, 8, StopBits.One);
            port.Open();
            return port;
        }

        private static bool Pass(SerialPort from, SerialPort to)
        {
            try
            {
                int count = from.BytesToRead;
                // Returning false here lets the polling loop sleep when nothing is waiting.
                if (count <= 0) return false;
                byte[] data = new byte[count];
                // Read may return fewer bytes than requested, so only the count actually read is
                // written.
                count = from.Read(data, 0, count);
                to.Write(data, 0, count);
                return true;
            }
            catch (Exception)
            {
                // An error, such as the port being closed during a read, counts as no data. The
                // loop condition then stops the thread.
                return false;
            }
        }

        private void CloseBridge()
        {
            _Pc?.Close();
            _Device?.Close();
            // Clearing both fields returns the form to the closed state checked by the button
            // handler.
            _Pc = _Device = null;
            _OpenButton.Text = "Open";
        }
    }
}
