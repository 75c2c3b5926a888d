using Ivi.Visa.Interop;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CaoProv.DORVATIX.VISACOM.Tests
{
    // Drives the controller as the CAO engine does; the PIA4850 stand-in shows what reached the device.
    public class ControllerTests
    {
        private static CaoManagedProvController Connect(string option, out Pia4850StandIn device, string resourceName)
        {
            device = Pia4850StandIn.At(resourceName);
            device.Lines.Clear();
            CaoManagedProvController controller = new CaoManagedProvController();
            controller.Connect("PIA4850", option);
            return controller;
        }

        [Fact]
        public void ConnectOverSerialPortSetsUpTheSession()
        {
            Pia4850StandIn device;
            CaoManagedProvController controller = Connect("Conn=com:3:9600, Timeout=500", out device, "ASRL3::INSTR");

            // A serial connect sends TRM LF then SILENT 1 and takes its baud rate from the option;
            // Timeout=500 reaches the controller's Timeout.
            Assert.Equal(9600, device.Session.BaudRate);
            Assert.Equal(new[] { "TRM LF", "SILENT 1" }, device.Lines);
            Assert.Equal(500, controller.Timeout);
        }

        [Fact]
        public void ConnectOverUsbOpensTheModelsResource()
        {
            Pia4850StandIn device;
            CaoManagedProvController controller = Connect("Conn=usb:ABC123", out device, "USB0::0x0B3E::0x1014::ABC123::INSTR");

            // Over USB only TRM LF is sent, and with no Timeout key the controller keeps 3000.
            Assert.Equal(new[] { "TRM LF" }, device.Lines);
            Assert.Equal(3000, controller.Timeout);
        }

        [Theory]
        [InlineData("Conn=usb:ABC123:XYZ")]
        [InlineData("Conn=eth:127.0.0.1")]
        public void ConnectRefusesAnUnknownModelAndEthernet(string option)
        {
            // Neither option reaches a device: an unknown model after the serial number and the
            // eth transport both make Connect throw ArgumentException.
            Assert.Throws<ArgumentException>(() => new CaoManagedProvController().Connect("", option));
        }

        [Fact]
        public void DisconnectClosesTheSession()
        {
            Pia4850StandIn device;
            CaoManagedProvController controller = Connect("Conn=com:4", out device, "ASRL4::INSTR");

            controller.Disconnect();

            Assert.True(device.Session.IsClosed);
        }

        [Fact]
        public void ExecuteSendsPowerOffAndClearWhateverTheirCase()
        {
            Pia4850StandIn device;
            CaoManagedProvController controller = Connect("Conn=com:5", out device, "ASRL5::INSTR");

            controller.Execute("PowerOff", null);
            controller.Execute("clear", null);

            // Skip(2) passes over the TRM LF and SILENT 1 sent at connect; command names match
            // without regard to case.
            Assert.Equal(new[] { "POW", "CLR" }, device.Lines.Skip(2));
        }

        [Fact]
        public void ExecuteRefusesUnknownAndEmptyCommands()
        {
            // There is no Connect here, so both refusals come before any use of a session: an
            // unknown name throws NotImplementedException, a blank one ArgumentException.
            CaoManagedProvController controller = new CaoManagedProvController();

            Assert.Throws<NotImplementedException>(() => controller.Execute("Reset", null));
            Assert.Throws<ArgumentException>(() => controller.Execute(" ", null));
        }

        [Fact]
        public void VariableNamesAreTheNineteenSystemVariables()
        {
            // The list is available without a connection.
            string[] names = (string[])new CaoManagedProvController().get_VariableNames("");

            Assert.Equal(19, names.Length);
            Assert.All(names, name => Assert.StartsWith("@", name));
            Assert.Contains("@VSET", names);
        }

        [Fact]
        public void ReadVariablesAnswerFromTheProviderOrTheDevice()
        {
            Pia4850StandIn device;
            CaoManagedProvController controller = Connect("Conn=com:6", out device, "ASRL6::INSTR");

            // @MAKER_NAME and @version come from the provider alone, since only VSET? and *IDN?
            // reach the device, and @version is accepted in lower case. @VSET reads 0 because
            // nothing was set on this device, and the *IDN? answer comes back split at its commas
            // into a string array.
            Assert.Equal("DORVATIX", controller.AddVariable("@MAKER_NAME", "").Value);
            Assert.Equal(typeof(CaoManagedProvController).Assembly.GetName().Version.ToString(), controller.AddVariable("@version", "").Value);
            Assert.Equal("0", controller.AddVariable("@VSET", "").Value);
            Assert.Equal(new[] { "DORVATIX", "PIA4850", "ASRL6::INSTR", "1.00" }, controller.AddVariable("@IDN", "").Value);
            Assert.Equal(new[] { "VSET?", "*IDN?" }, device.Lines.Skip(2));
        }

        [Fact]
        public void AReadThatGetsNoAnswerFailsAndReleasesTheLock()
        {
            Pia4850StandIn device;
            CaoManagedProvController controller = Connect("Conn=com:8", out device, "ASRL8::INSTR");
            device.Answering = false;

            Assert.Throws<COMException>(() => controller.AddVariable("@VSET", "").Value);
            Assert.False(device.Session.IsLocked);
        }

        [Fact]
        public void WriteVariablesSendTheSetting()
        {
            Pia4850StandIn device;
            CaoManagedProvController controller = Connect("Conn=com:7", out device, "ASRL7::INSTR");

            controller.AddVariable("@VSET", "").Value = 12.5;
            controller.AddVariable("@FUNMASK", "").Value = "1FH";

            Assert.Equal(new[] { "VSET 12.5", "FUNMASK #H1F" }, device.Lines.Skip(2));
            Assert.Equal("12.5", controller.AddVariable("@VSET", "").Value);
        }

        [Fact]
        public void WritesSendADecimalPointWhereTheCultureUsesADecimalComma()
        {
            Pia4850StandIn device;
            CaoManagedProvController controller = Connect("Conn=com:9", out device, "ASRL9::INSTR");
            // The culture is put back in finally so that later tests run under the original one;
            // de-DE writes 2.5 as 2,5, and the device must still get a point.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                controller.AddVariable("@ISET", "").Value = 2.5;
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            Assert.Equal(new[] { "ISET 2.5" }, device.Lines.Skip(2));
        }

        [Fact]
        public void ReadOnlyAndUnknownVariablesAreRefused()
        {
            CaoManagedProvController controller = new CaoManagedProvController();

            // Assigning @VOUT throws, while an unknown name such as @FOO throws already at
            // AddVariable, before any Value is touched.
            Assert.Throws<NotImplementedException>(() => controller.AddVariable("@VOUT", "").Value = 1);
            Assert.Throws<NotImplementedException>(() => controller.AddVariable("@FOO", ""));
        }
    }
}
