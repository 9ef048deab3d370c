/*
 * Tests SignalMap filling and Client.calculatePosition on small hand-seeded maps, including a run
 * where reports keep arriving on a second thread while the position is computed.
 */
using System.Collections.Generic;
using System.Threading;
using WifiLocator;
using Xunit;

namespace WifiLocator.Tests
{
    public class LocateTests
    {
        // A 21 x 21 map measured at its centre and its four corners.
        private static SignalMap squareMap(string mac, int centre, int corners)
        {
            // Every cell lies at most ten cells from a seed; for example, (10, 0) is ten from both
            // (0, 0) and the centre. Filling therefore succeeds on its tenth pass.
            SignalMap map = new SignalMap(mac, 21, 21);
            map.setSignal(10, 10, centre);
            map.setSignal(0, 0, corners);
            map.setSignal(20, 0, corners);
            map.setSignal(0, 20, corners);
            map.setSignal(20, 20, corners);
            Assert.True(map.calculateSignals());
            return map;
        }

        [Fact]
        public void clientIsPlacedWhereItsSignalsWereMeasured()
        {
            // Each reported strength equals one map's centre value, so the test expects the client
            // at the centre (10, 10).
            List<SignalMap> maps = new List<SignalMap> { squareMap("aa", 40, 80), squareMap("bb", 50, 70), squareMap("cc", 90, 30) };
            Client client = new Client(1, "phone", "Red", 0, 0);
            client.parseMessage("A(1,-40,aa,4);B(1,-50,bb,4);C(1,-90,cc,4)");

            client.calculatePosition(maps);

            Assert.Equal(10, client.Position.X);
            Assert.Equal(10, client.Position.Y);
        }

        [Fact]
        public void positionIsCalculatedWhileReportsArrive()
        {
            List<SignalMap> maps = new List<SignalMap> { squareMap("aa", 40, 80) };
            Client client = new Client(1, "phone", "Red", 0, 0);
            string report = "B(1,-50,bb,4);C(1,-90,cc,4);D(1,-60,dd,4);E(1,-70,ee,4);A(1,-40,aa,4)";
            client.parseMessage(report);
            bool reporting = true;
            // This thread keeps re-parsing the same report while calculatePosition runs a thousand
            // times, so the result must hold under concurrent updates.
            Thread server = new Thread(() => { while (reporting) client.parseMessage(report); });
            server.Start();
            try
            {
                for (int i = 0; i < 1000; i++) client.calculatePosition(maps);
            }
            finally
            {
                reporting = false;
                server.Join();
            }
            Assert.Equal(10, client.Position.X);
        }

        [Fact]
        public void mapWithoutMeasuredPointIsNotFilled()
        {
            // With no seed, no empty cell ever has a filled neighbour, so all 1000 passes end
            // unfilled and false is returned.
            Assert.False(new SignalMap("aa", 5, 5).calculateSignals());
        }

        [Fact]
        public void reportMatchingNoMapKeepsPosition()
        {
            Client client = new Client(1, "phone", "Red", 7, 3);
            // No map has MAC zz, so the position must stay at the constructor's (7, 3).
            client.parseMessage("A(1,-40,zz,4)");

            client.calculatePosition(new List<SignalMap> { squareMap("aa", 40, 80) });

            Assert.Equal(7, client.Position.X);
            Assert.Equal(3, client.Position.Y);
        }

        [Fact]
        public void largerGroupOfPointsWins()
        {
            // 40 is measured at both ends; the left end's area is the larger one.
            SignalMap map = new SignalMap("aa", 100, 10);
            map.setSignal(10, 5, 40);
            map.setSignal(60, 5, 80);
            map.setSignal(90, 5, 40);
            Assert.True(map.calculateSignals());
            Client client = new Client(1, "phone", "Red", 0, 0);
            client.parseMessage("A(1,-40,aa,4)");

            client.calculatePosition(new List<SignalMap> { map });

            // The chosen point must lie on the left seed's side, well short of the 80 at x = 60.
            Assert.InRange(client.Position.X, 10, 25);
        }
    }
}
