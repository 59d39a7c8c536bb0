/*
 * Wraps a System.IO.Ports.SerialPort so COM clients can read text lines from a serial device. The
 * line settings live in properties and are copied onto the inner port only when Open runs.
 * ReadLine reopens the port on its own when IsClosed is set, reads one line, then closes again.
 * Failures don't throw; they set IsError and ErrorMessage, which callers must check after each
 * call.
 */
using System;
using System.Runtime.InteropServices;
using System.IO.Ports;

namespace WelroDor
{
    /// <summary>
    /// Registers the class for COM under the ProgId WelroDor.SerialPort with a dual interface, so
    /// late-bound clients can create it by name.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("WelroDor.SerialPort")]
    public class WelroDor : IWelroDor
    {

        #region All Variables

        /// <summary>
        /// Changes made to this setting while the port is open have no effect until the next Open.
        /// </summary>
        public int BaudRate
        {
            get;
            set;
        }


        public Parity Parity
        {
            get;
            set;
        }

        public StopBits StopBits
        {
            get;
            set;
        }

        public int DataBits
        {
            get;
            set;
        }

        public SerialPort serialPort
        {
            get;
            set;
        }


        public Handshake Handshake
        {
            get;
            set;
        }

        public bool IsError { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsOpen { get; set; }
        /// <summary>
        /// Starts true so the first ReadLine goes through Open.
        /// </summary>
        public bool IsClosed { get; set; } = true;
        public string ComPort { get; set; }
        #endregion

        #region COM Members

        /// <summary>
        /// ComPort stays null here, so calling ReadLine before a successful Open returns the
        /// empty-port error.
        /// </summary>
        public WelroDor()
        {
            serialPort = new SerialPort();
            BaudRate = 9600;
            Parity = Parity.None;
            StopBits = StopBits.One;
            DataBits = 8;
            Handshake = Handshake.None;

        }


        public WelroDor(string ComPort)
        {
            serialPort = new SerialPort(ComPort);
            this.ComPort = ComPort;
            BaudRate = 9600;
            Parity = Parity.None;
            StopBits = StopBits.One;
            DataBits = 8;
            Handshake = Handshake.None;
        }



        public void Open(string Port)
        {
            if (string.IsNullOrEmpty(Port))
            {
                Close();
                IsError = true;
                ErrorMessage = "Port cannot empty !";
                return;
            }
            try
            {
                // If any setter or serialPort.Open throws, IsOpen and IsClosed keep their earlier
                // values and only the error fields change.
                serialPort.PortName = Port;
                ComPort = Port;
                serialPort.BaudRate = BaudRate;
                serialPort.Parity = Parity;
                serialPort.StopBits = StopBits;
                serialPort.DataBits = DataBits;
                serialPort.Handshake = Handshake;
                serialPort.Open();
                IsError = false;
                IsOpen = true;
                IsClosed = false;
            }
            catch (Exception ex)
            {
                IsError = true;
                ErrorMessage = ex.Message;

            }

        }


        public string ReadLine()
        {
            string Response = string.Empty;
            if (IsClosed)
            {
                if (string.IsNullOrEmpty(ComPort))
                {
                    Close();
                    // This returns the message text, not device data, so IsError is set as Open does.
                    IsError = true;
                    ErrorMessage = "Port cannot empty !";
                    return "Port cannot empty !";
                }
                Open(ComPort);
                // A failed reopen keeps Open's error instead of reading from the closed port.
                if (IsError)
                {
                    return Response;
                }
            }
            try
            {
                // Blocks until a full line arrives or the port's read timeout throws.
                Response = serialPort.ReadLine();
                IsError = false;
                IsOpen = true;
                IsClosed = false;
                ErrorMessage = "";
                // Closing after each successful read makes every call open, read and close. If the
                // read throws, the port stays open, so the next call reads without reopening.
                Close();
            }
            catch (Exception ex)
            {
                IsError = true;
                ErrorMessage = ex.Message;
            }
            return Response;
        }



        public void Close()
        {
            // Only a port this instance opened is closed. Otherwise the flag is simply set.
            if (IsOpen)
            {
                serialPort?.Close();
                IsOpen = false;
                IsClosed = true;
            }
            else
            {
                IsClosed = true;
            }
        }

        #endregion

    }
}
