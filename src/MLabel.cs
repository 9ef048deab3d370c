using System.Windows.Controls;
using System.Windows.Media;

namespace WifiLocator
{
    /// <summary>
    /// A text on the floor plan; (x, y) is its top-left corner and size its font size in map units.
    /// </summary>
    class MLabel
    {
        public MLabel(int x, int y, string text, int size, string color)
        {
            Position = new Point(x, y);
            Text = text;
            Size = size;
            Color = color;
        }

        public Point Position { get; }
        public string Text { get; }
        public int Size { get; }
        public string Color { get; }

        /// <summary>
        /// Uses the same mapping as Door.display: scaled by meritko, then shifted by posunX/posunY.
        /// </summary>
        public void display(Canvas canvas, double meritko, double posunX, double posunY)
        {
            TextBlock label = new TextBlock();
            BrushConverter converter = new BrushConverter();
            label.Text = Text;
            label.Foreground = (Brush)converter.ConvertFrom(Color);
            label.FontSize = Size * meritko;

            Canvas.SetLeft(label, Position.X * meritko + posunX);
            Canvas.SetTop(label, Position.Y * meritko + posunY);

            canvas.Children.Add(label);
        }
    }
}
