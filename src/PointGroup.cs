using System;
using System.Collections.Generic;

namespace WifiLocator
{
    /// <summary>
    /// Candidate points of a client's position that lie close together.
    /// </summary>
    public class PointGroup
    {
        // The width of a client's circle, in map units.
        const int max_distance = 30;

        private List<Point> points = new List<Point>();

        /// <summary>
        /// Takes the first point, and later a point within max_distance of a point already in the
        /// group. Returns whether the point was taken.
        /// </summary>
        public bool Add(Point point)
        {
            bool close = points.Count == 0;
            foreach (Point p in points)
            {
                if (Math.Sqrt(Math.Pow(p.X - point.X, 2) + Math.Pow(p.Y - point.Y, 2)) <= max_distance)
                {
                    close = true;
                    break;
                }
            }
            if (close) points.Add(point);
            return close;
        }

        public int getCount()
        {
            return points.Count;
        }

        /// <summary>
        /// The mean of the group's points.
        /// </summary>
        public Point getAverangePoint()
        {
            double x = 0;
            double y = 0;
            foreach (Point p in points)
            {
                x += p.X;
                y += p.Y;
            }
            return new Point(x / points.Count, y / points.Count);
        }
    }
}
