namespace WifiLocator
{
    /// <summary>
    /// A point of the floor plan in map units. A class, so a client's position can be moved in
    /// place and compared with null.
    /// </summary>
    public class Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }
}
