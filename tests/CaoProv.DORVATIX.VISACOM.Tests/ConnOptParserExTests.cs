/*
 * Checks ConnOptParserEx.GetConnectOption through the text its result gives from ToString. Each
 * accepted form of connection option, whether one Conn key or separate COM, Port, Server, UDP and
 * USB keys, comes back as one Conn string with the transport in capitals and unset fields filled
 * with defaults. One case checks that the result stays the same under a culture that writes
 * decimals with a comma. The rest check that conflicting or absent connection keys throw with one
 * of two HResults, and that malformed values throw ArgumentException.
 */
using System;
using System.Globalization;
using Xunit;

namespace CaoProv.DORVATIX.VISACOM.Tests
{
    public class ConnOptParserExTests
    {
        private const int HRES_NONE_OPTION = -2147481337;
        private const int HRES_OVERLOADING_OPTION = -2147481338;

        [Theory]
        [InlineData("Conn=com:2:38400:e:7:1.5:2", "Conn=COM:2:38400:e:7:1.5:2")]
        [InlineData("Conn=COM:1", "Conn=COM:1:19200:n:8:1:1")]
        [InlineData("COM=5:9600", "Conn=COM:5:9600:n:8:1:1")]
        [InlineData("Port=7", "Conn=COM:7:19200:n:8:1:1")]
        [InlineData("Conn=tcp:127.0.0.2:6000:127.0.0.1:7000", "Conn=TCP:127.0.0.2:6000:127.0.0.1:7000")]
        [InlineData("Conn=udp:127.0.0.2", "Conn=UDP:127.0.0.2:5001:255.255.255.255:0")]
        [InlineData("Server=127.0.0.2, Port=6000, MyIP=127.0.0.1, MyPort=7000, UDP=true", "Conn=UDP:127.0.0.2:6000:127.0.0.1:7000")]
        [InlineData("Server=127.0.0.2, UDP=False", "Conn=TCP:127.0.0.2:5001:255.255.255.255:0")]
        [InlineData("Conn=usb:ABC123:PIA4850", "Conn=USB:ABC123:PIA4850")]
        [InlineData("USB=ABC123", "Conn=USB:ABC123:")]
        public void EachFormGivesItsSettings(string option, string expected)
        {
            Assert.Equal(expected, ConnOptParserEx.ConnOptParserEx.GetConnectOption(option).ToString());
        }

        [Fact]
        public void StopBitsReadTheSameWhereTheCultureUsesADecimalComma()
        {
            // The culture is global to the thread, so it is put back in finally; under de-DE a
            // culture-bound parse of 1.5 would not give 1.5 back.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("Conn=COM:2:38400:e:7:1.5:2", ConnOptParserEx.ConnOptParserEx.GetConnectOption("Conn=com:2:38400:e:7:1.5:2").ToString());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Each overloading row joins Conn with a key that sets the same thing again (COM, Port,
        /// UDP or MyIP); Timeout alone gives no connection key at all and so the other code.
        /// </summary>
        [Theory]
        [InlineData("Conn=com:1, COM=2", HRES_OVERLOADING_OPTION)]
        [InlineData("Conn=eth:127.0.0.2:6000, Port=6001", HRES_OVERLOADING_OPTION)]
        [InlineData("Conn=tcp:127.0.0.2, UDP=true", HRES_OVERLOADING_OPTION)]
        [InlineData("Conn=com:1, MyIP=127.0.0.1", HRES_OVERLOADING_OPTION)]
        [InlineData("Timeout=500", HRES_NONE_OPTION)]
        public void AnOptionGivenTwiceOrMissingIsRefused(string option, int hresult)
        {
            // ThrowsAny accepts any exception type, so only the HResult is held to the expected
            // value.
            Assert.Equal(hresult, Assert.ThrowsAny<Exception>(() => ConnOptParserEx.ConnOptParserEx.GetConnectOption(option)).HResult);
        }

        [Theory]
        [InlineData("Conn=xyz:1")]
        [InlineData("Server=127.0.0.2, MyPort=abc")]
        [InlineData("Server=127.0.0.2, UDP=yes")]
        public void AMalformedOptionIsRefused(string option)
        {
            // An unknown transport, a non-numeric MyPort and a UDP value other than true or false
            // must throw ArgumentException itself, as Assert.Throws rejects derived types.
            Assert.Throws<ArgumentException>(() => ConnOptParserEx.ConnOptParserEx.GetConnectOption(option));
        }
    }
}
