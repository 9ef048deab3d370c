/*
 * Represents one tracked device: parseMessage turns a received report into a fresh list of Signal
 * readings, calculatePosition matches those readings against SignalMap objects to move Position,
 * and display draws the device on a Canvas. parseMessage must run before calculatePosition can
 * find anything, since signals is null until then and Position keeps the constructor's
 * coordinates. newData starts false, is set true by each parse, and nothing here sets it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Media;

namespace WifiLocator
{
    public class Client
    {
        public Client(int id, string name, string color, int x, int y)
        {
            Id = id;
            Name = name;
            Color = color;
            Position = new Point(x, y);
            newData = false;
        }

        public int Id { get; }
        public string Name { get; }
        public string Color { get; }
        public Point Position { get; set; }

        public List<Signal> signals { get; set; }
        
        public DateTime time { get; private set; }
        public bool newData { get; set; }

        /// <summary>
        /// Draws a filled circle of diameter 30 * meritko with its top-left corner, not its centre,
        /// at the mapped Position; Position (100, 50), meritko 0.5 and offsets 10, 20 give a
        /// 15-unit circle with its corner at (60, 45).
        /// </summary>
        public void display(Canvas canvas,  double meritko, double posunX, double posunY)
        {

            Ellipse client = new Ellipse();
            // BrushConverter accepts colour names or hex strings such as "#FF0000"; a Color it
            // cannot parse makes ConvertFrom throw.
            System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
            client.Stroke = (Brush)converter.ConvertFrom(Color);
            client.Fill = (Brush)converter.ConvertFrom(Color);
            client.Width = 30 * meritko;
            client.Height = 30 * meritko;

            Canvas.SetLeft(client, Position.X * meritko + posunX);
            Canvas.SetTop(client, Position.Y * meritko + posunY);

            canvas.Children.Add(client);
        }

        /// <summary>
        /// Replaces the whole signal list on each call, so readings never carry over between
        /// messages. The new list is built aside and set, with newData, only at the end, as the UI
        /// thread reads it while the server thread parses; a message that throws leaves the last
        /// list as it was. Entries are separated by ';' and look like "ssid(a,b,c,d)". For
        /// example, "Net(x,-67,aa:bb,y)" gives strength 67 and MAC "aa:bb".
        /// </summary>
        public void parseMessage(string msg)
        {
            time = DateTime.Now;
            // This local list shadows the signals property, which is why the assignment at the end
            // goes through this.signals.
            List<Signal> signals = new List<Signal>();
            string[] rows = Regex.Split(msg, ";");
            foreach (string row in rows)
            {
                // A row matches only as a name without '(' followed by one parenthesised part
                // without ')'; other rows, including the empty one after a trailing ';', are
                // skipped silently.
                string regexPattern = @"^(?<ssid>[^\(]+)\((?<msg>[^\)]+)\)$";
                Regex regex = new Regex(regexPattern, RegexOptions.IgnoreCase);
                Match match = regex.Match(row);
                if (match.Success)
                { 
                    string[] vals = Regex.Split(match.Groups["msg"].Value, ",");
                    if(vals.Length == 4)
                    {
                        string ssid = match.Groups["ssid"].Value;
                        // A non-numeric value throws and abandons the whole message, not just this
                        // row.
                        int sila = Math.Abs(int.Parse(vals[1]));
                        // The MAC is kept exactly as sent, spaces and case included, and getSignal
                        // compares it to SignalMap.Mac by plain string equality.
                        string mac = vals[2];
                        Console.WriteLine("H:" + mac + " - " + sila.ToString() +  " - " +  ssid);
                        Signal signal = new Signal(mac, sila, ssid);
                        signals.Add(signal);
                    }
                }
            }
            this.signals = signals;
            newData = true;
        }

        const int max_tolerance_signal = 15;
        /// <summary>
        /// Pools candidate points from every map whose MAC has a positive reading, starting at
        /// tolerance 0 and widening by one per pass until a point appears or 16 passes, tolerance 0
        /// to 15, have run.
        /// </summary>
        public void calculatePosition(List<SignalMap> signalMaps)
        {
            List<Point> points = new List<Point>();
            int tolerance = 0;
            do
            {
                foreach(SignalMap signalMap in signalMaps)
                {
                    Signal signal = getSignal(signalMap.Mac);
                    if (signal != null && signal.Strenght > 0)
                    {
                        List<Point> novePoints = signalMap.getPoints(signal.Strenght, tolerance);

                        foreach (Point newPoint in novePoints)
                        {
                            // Exact X and Y equality drops points already reported by another map,
                            // so the counts below are of distinct points.
                            bool exist = false;
                            foreach (Point pointExist in points)
                            {
                                if (newPoint.X == pointExist.X && newPoint.Y == pointExist.Y)
                                {
                                    exist = true;
                                    break;
                                }
                            }
                            if(!exist)
                                points.Add(newPoint);
                        }
                    }
                }
                // After the loop, tolerance is one more than the last value actually used, and
                // the "Tolerance" line at the end logs that value.
                tolerance++;
            } while (points.Count == 0 && tolerance <= max_tolerance_signal);

            
            if (points.Count == 0)
            {
                Console.WriteLine("Poloha nebyla určena!");
                Console.WriteLine("----------------------------------------------");
            }
            else if(points.Count == 1)
            {
                Console.WriteLine("Nová poloha");
                Console.WriteLine("----------------------------------------------");
                // Position is changed in place rather than replaced, so any other holder of the
                // same Point object sees the new coordinates.
                Position.X = points[0].X;
                Position.Y = points[0].Y;
                Console.WriteLine("Point({0},{1})", points[0].X, points[0].Y);
                Console.WriteLine("----------------------------------------------");
            }
            else
            {
                Console.WriteLine("Více bodů pro určení polohy");
                Console.WriteLine("----------------------------------------------");
                
                List<PointGroup> pointGroups = new List<PointGroup>();
                // Each point joins the first group whose Add accepts it or else starts a new
                // group, so the grouping depends on the order of points.
                foreach (Point p in points)
                {
                    Console.Write("POINT ({0},{1})\t", p.X, p.Y);
                    bool newGroup = true;
                    foreach (PointGroup group in pointGroups)
                    {
                        if (group.Add(p))
                        {
                            newGroup = false;
                            break;
                        }
                    }
                    if (newGroup)
                    {
                        Console.WriteLine("NEW POINT GROUP");
                        PointGroup pointGroup = new PointGroup();
                        pointGroup.Add(p);
                        pointGroups.Add(pointGroup);
                    }
                }

                if (pointGroups.Count == 1)
                {
                    Point p = pointGroups[0].getAverangePoint();
                    Position.X = p.X;
                    Position.Y = p.Y;
                } 
                else if(pointGroups.Count > 1)
                { 
                
                    // The strict > keeps the first of equally large groups: group sizes 3, 5, 5
                    // pick the second group's average.
                    Point setPoint = null;
                    int maxCounter = 0;
                    foreach (PointGroup group in pointGroups)
                    {
                        if(group.getCount() > maxCounter)
                        {
                            maxCounter = group.getCount();
                            setPoint = group.getAverangePoint();
                        }
                    }
                    if (setPoint != null)
                    {
                        Position.X = setPoint.X;
                        Position.Y = setPoint.Y;

                    }

                }
                Console.WriteLine("\nNew position ({0},{1}) from {2} points in {3} groups..", Position.X.ToString(), Position.Y.ToString(), points.Count.ToString(), pointGroups.Count.ToString());
                Console.WriteLine("----------------------------------------------");
            }
            Console.WriteLine("Tolerance: {0}", tolerance);
           
        }

        /// <summary>
        /// Returns the first reading with this MAC, so a MAC listed twice in one message uses its
        /// earlier entry; null when nothing matches or no message has been parsed.
        /// </summary>
        private Signal getSignal(string mac)
        {
            if (signals == null) return null;
            foreach(Signal signal in signals)
            {
                if (signal.MacAddress == mac) return signal;
            }
            return null;
        }
    }
}
