using System;
using System.Collections.Generic;

namespace WifiLocator
{
    /// <summary>
    /// Signal strengths of one access point over the floor plan, one cell per map unit. Values
    /// are absolute (67 for -67 dBm); 0 marks a cell with no value yet.
    /// </summary>
    public class SignalMap
    {
        const int max_cycles = 1000;

        private int[,] signals;

        public SignalMap(string mac, int width, int height)
        {
            Mac = mac;
            signals = new int[width, height];
        }

        public string Mac { get; }

        /// <summary>
        /// Stores a value measured at (x, y).
        /// </summary>
        public void setSignal(int x, int y, int signal)
        {
            signals[x, y] = signal;
        }

        /// <summary>
        /// Fills the cells with no value from the measured ones. Each pass gives every empty cell
        /// next to filled ones the rounded average of those neighbours (all eight around it), so
        /// the values spread one cell per pass. Returns false when max_cycles passes end before
        /// every cell is filled.
        /// </summary>
        public bool calculateSignals()
        {
            int width = signals.GetLength(0);
            int height = signals.GetLength(1);
            for (int cycle = 0; cycle < max_cycles; cycle++)
            {
                int[,] next = (int[,])signals.Clone();
                bool full = true;
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        if (signals[x, y] != 0) continue;
                        int sum = 0;
                        int count = 0;
                        for (int nx = Math.Max(x - 1, 0); nx <= Math.Min(x + 1, width - 1); nx++)
                        {
                            for (int ny = Math.Max(y - 1, 0); ny <= Math.Min(y + 1, height - 1); ny++)
                            {
                                if (signals[nx, ny] == 0) continue;
                                sum += signals[nx, ny];
                                count++;
                            }
                        }
                        if (count > 0) next[x, y] = (int)Math.Round((double)sum / count);
                        else full = false;
                    }
                }
                signals = next;
                if (full) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns every cell whose value lies within tolerance of strength.
        /// </summary>
        public List<Point> getPoints(int strength, int tolerance)
        {
            List<Point> points = new List<Point>();
            for (int x = 0; x < signals.GetLength(0); x++)
            {
                for (int y = 0; y < signals.GetLength(1); y++)
                {
                    if (signals[x, y] != 0 && Math.Abs(signals[x, y] - strength) <= tolerance)
                    {
                        points.Add(new Point(x, y));
                    }
                }
            }
            return points;
        }
    }
}
