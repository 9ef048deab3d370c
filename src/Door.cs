/*
 * Draws a door as two black lines joining each end point to a centre point, plus an unfilled arc
 * from Point1 to Point2, with every coordinate mapped as value times meritko plus posunX or
 * posunY.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WifiLocator
{
    class Door
    {
        public Door(int x1, int y1, int xc, int yc, int x2, int y2)
        {
            Point1 = new Point(x1, y1);
            Point2 = new Point(x2, y2);
            PointCenter = new Point(xc, yc);
        }

        public Point Point1 { get; set; }
        public Point Point2 { get; set; }
        public Point PointCenter { get; set; }

        public void display(Canvas canvas, double meritko, double posunX, double posunY)
        { 
            Line line = new Line();
            line.Stroke = System.Windows.Media.Brushes.Black;
            // Stroke widths scale with meritko, 3 for the lines and 2 for the arc, so zooming
            // keeps the proportions.
            line.StrokeThickness = 3*meritko;
            line.X1 = Point1.X*meritko + posunX;
            line.X2 = PointCenter.X* meritko + posunX;
            line.Y1 = Point1.Y* meritko + posunY;
            line.Y2 = PointCenter.Y* meritko + posunY;
            canvas.Children.Add(line);

            line = new Line();
            line.Stroke = System.Windows.Media.Brushes.Black;
            line.StrokeThickness = 3 * meritko;
            line.X1 = Point2.X * meritko + posunX;
            line.X2 = PointCenter.X * meritko + posunX;
            line.Y1 = Point2.Y * meritko + posunY;
            line.Y2 = PointCenter.Y * meritko + posunY;
            canvas.Children.Add(line);

            StreamGeometry figure = new StreamGeometry();
            using (StreamGeometryContext ctx = figure.Open())
            {
                ctx.BeginFigure(new System.Windows.Point(Point1.X*meritko + posunX, Point1.Y * meritko + posunY), isFilled: false, isClosed: false);
                SweepDirection sweep = SweepDirection.Clockwise;
                // The arc's radii are the scaled horizontal and vertical distances between the
                // ends, drawn as the short clockwise arc; Point1 (0,0), Point2 (20,20) and meritko
                // 1 give radii of 20 and a quarter circle.
                ctx.ArcTo(new System.Windows.Point(Point2.X * meritko + posunX, Point2.Y * meritko + posunY), new System.Windows.Size(Math.Abs((Point1.X - Point2.X) * meritko), Math.Abs((Point1.Y - Point2.Y) * meritko)), 0, false, sweep, true, false);
            }
            System.Windows.Shapes.Path arc = new System.Windows.Shapes.Path()
            {
                Stroke = System.Windows.Media.Brushes.Black,
                StrokeThickness = 2 * meritko,
                Data = figure
            };
            canvas.Children.Add(arc);
        }
    }
}
