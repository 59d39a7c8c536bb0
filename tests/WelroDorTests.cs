/*
 * Tests WelroDor against a pseudo-terminal that socat creates, writing lines to socat's standard
 * input and checking what ReadLine returns. Each test starts its own socat through Device, which
 * returns only once the link path exists, so Open never runs before the device is there. The tests
 * cover reading, reopening after each line, passing line settings to the port, and error
 * reporting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Xunit;

namespace WelroDor.Tests
{
    public class WelroDorTests
    {
        /// <summary>
        /// Starts socat as the serial device: each line written to its standard input reaches the port.
        /// </summary>
        static Process Device(out string Link)
        {
            // A new GUID in each link name keeps tests from sharing one device path.
            Link = Path.Combine(Path.GetTempPath(), "ttyWelroDor" + Guid.NewGuid().ToString("N"));
            // raw and echo=0 stop the terminal from altering or echoing the written bytes, and
            // STDIO ties socat's standard input to the pty.
            Process Socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Link + " STDIO") { RedirectStandardInput = true });
            // socat creates the link on its own schedule. The loop polls every 50 ms with no upper
            // bound.
            while (!File.Exists(Link))
            {
                Thread.Sleep(50);
            }
            return Socat;
        }

        [Fact]
        public void ReadsEachLineAndReopensThePort()
        {
            using Process Socat = Device(out string Link);
            IWelroDor Port = new WelroDor();
            Port.Open(Link);
            Socat.StandardInput.WriteLine("first");
            Assert.Equal("first", Port.ReadLine());
            // The port is expected to be closed once a line is read, so the next ReadLine has to
            // reopen it.
            Assert.False(((WelroDor)Port).serialPort.IsOpen);
            Socat.StandardInput.WriteLine("second");
            Assert.Equal("second", Port.ReadLine());
            Assert.False(Port.IsError);
        }

        [Fact]
        public void ReadsFromThePortItWasCreatedFor()
        {
            using Process Socat = Device(out string Link);
            WelroDor Port = new WelroDor(Link);
            Socat.StandardInput.WriteLine("line");
            Assert.Equal("line", Port.ReadLine());
        }

        [Fact]
        public void OpenHandsTheLineSettingsToThePort()
        {
            using Process Socat = Device(out string Link);
            WelroDor Port = new WelroDor { BaudRate = 19200, Parity = Parity.Even, StopBits = StopBits.Two, DataBits = 7, Handshake = Handshake.XOnXOff };
            Port.Open(Link);
            Assert.False(Port.IsError);
            Assert.Equal(19200, Port.serialPort.BaudRate);
            Assert.Equal(Parity.Even, Port.serialPort.Parity);
            Assert.Equal(StopBits.Two, Port.serialPort.StopBits);
            Assert.Equal(7, Port.serialPort.DataBits);
            Assert.Equal(Handshake.XOnXOff, Port.serialPort.Handshake);
        }

        [Fact]
        public void ErrorsAreReported()
        {
            using Process Socat = Device(out string Link);
            WelroDor Port = new WelroDor();
            // Reading before Open returns the error message itself rather than an empty string.
            Assert.Equal("Port cannot empty !", Port.ReadLine());
            Assert.True(Port.IsError);
            Assert.Equal("Port cannot empty !", Port.ErrorMessage);

            Port.Open(Link);
            // Nothing is written, so a 100 ms timeout makes ReadLine fail quickly while the port
            // stays open.
            Port.serialPort.ReadTimeout = 100;
            Assert.Equal("", Port.ReadLine());
            Assert.True(Port.IsError);
            Assert.True(Port.serialPort.IsOpen);
            Port.Close();
            Assert.False(Port.IsOpen);

            // Opening and closing clears IsError, so that the failure below is seen.
            Port.Open(Link);
            Port.Close();
            // The path does not exist, so Open fails, and the message names the path.
            Port.Open(Link + "-missing");
            Assert.True(Port.IsError);
            Assert.Contains(Link + "-missing", Port.ErrorMessage);

            Port.Open(Link);
            // An empty name is rejected even right after a successful Open.
            Port.Open("");
            Assert.True(Port.IsError);
            Assert.Equal("Port cannot empty !", Port.ErrorMessage);
        }
    }
}
