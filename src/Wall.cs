using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WifiLocator
{
    /// <summary>
    /// A wall drawn as a straight line in its material's colour, depth units wide.
    /// </summary>
    class Wall
    {
        public Wall(Material material, int x1, int y1, int x2, int y2, int depth)
        {
            Material = material;
            Point1 = new Point(x1, y1);
            Point2 = new Point(x2, y2);
            Depth = depth;
        }

        public Material Material { get; }
        public Point Point1 { get; }
        public Point Point2 { get; }
        public int Depth { get; }

        /// <summary>
        /// Uses the same mapping as Door.display: scaled by meritko, then shifted by posunX/posunY.
        /// </summary>
        public void display(Canvas canvas, double meritko, double posunX, double posunY)
        {
            Line line = new Line();
            BrushConverter converter = new BrushConverter();
            line.Stroke = (Brush)converter.ConvertFrom(Material.Color);
            line.StrokeThickness = Depth * meritko;
            line.X1 = Point1.X * meritko + posunX;
            line.X2 = Point2.X * meritko + posunX;
            line.Y1 = Point1.Y * meritko + posunY;
            line.Y2 = Point2.Y * meritko + posunY;
            canvas.Children.Add(line);
        }
    }
}
