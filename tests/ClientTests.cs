/*
 * Checks which rows of a report Client.parseMessage keeps.
 */
using System.Linq;
using WifiLocator;
using Xunit;

namespace WifiLocator.Tests
{
    public class ClientTests
    {
        [Fact]
        public void parseMessageKeepsOnlyWellFormedRows()
        {
            Client client = new Client(1, "phone", "Red", 0, 0);
            // Only rows shaped as name plus four comma-separated bracketed fields survive, and
            // strengths come out positive whether sent as -67 or 55.
            client.parseMessage("Net(1,-67,aa:bb,4);no brackets;Three(1,-50,cc);Five(1,-40,dd,4,5);Plus(1,55,ee,4)");

            Assert.Equal(new[] { "Net", "Plus" }, client.signals.Select(s => s.SSID));
            Assert.Equal(new[] { "aa:bb", "ee" }, client.signals.Select(s => s.MacAddress));
            Assert.Equal(new[] { 67, 55 }, client.signals.Select(s => s.Strenght));
        }
    }
}
