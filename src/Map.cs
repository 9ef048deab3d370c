/*
 * Loads a floor plan from a JSON file into materials, walls, doors, labels and per-MAC signal
 * maps, then draws it on a WPF canvas scaled to fit. The constructor calls loadMap, which resets
 * the lists, fills them from the parsed JSON and enables drawing only when at least one wall was
 * read. display clears the canvas, derives one scale and two offsets from the grid's first column
 * and row, and passes them to every wall, door, label and client so they draw with the same
 * values. Clients with new data recompute their position from the signal maps first, and load
 * errors raise an alert instead of propagating.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace WifiLocator {
    public class Map {
        /// <summary>
        /// Gate for display and isDisplay; it stays false until a load reaches the end of parsing
        /// with at least one wall.
        /// </summary>
        private bool allowDisplay = false;

        /// <summary>
        /// Loading happens at construction, so if the file cannot be opened the object still
        /// exists, with its lists unset and drawing disabled.
        /// </summary>
        public Map(string file) {
            loadMap(file);
        }

        public void loadMap(string file) {
            try {
                using (StreamReader reader = new StreamReader(file)) {
                    // The reset sits inside the reader block, so a file that fails to open leaves
                    // the previous map's lists and display flag untouched.
                    allowDisplay = false;
                    Materials = new List<Material>();
                    Walls = new List<Wall>();
                    Doors = new List<Door>();
                    Labels = new List<MLabel>();
                    SignalMaps = new List<SignalMap>();
                    string jsonString = reader.ReadToEnd();
                    try {
                        // Every later field read converts a dynamic JSON value to int or string; a
                        // failed conversion throws to the inner catch, leaving the lists partly
                        // filled and allowDisplay false.
                        dynamic data = JsonConvert.DeserializeObject(jsonString);
                        Name = data.name;
                        Width = data.width;
                        Height = data.height;

                        // Materials must be read before walls, because each wall resolves its
                        // material id against this list.
                        foreach (var material in data.materials) {
                            Console.WriteLine("Material: {0}, {1}, {2}", material.id, material.name, material.color);
                            int id = material.id;
                            string name = material.name;
                            string color = material.color;
                            Material m = new Material(id, name, color);
                            Materials.Add(m);
                        }

                        foreach (var wall in data.walls) {
                            Console.WriteLine("Wall\n\tmaterial\t{0}\n\tpoint1\t\t({1};{2})\n\tpoint2\t\t({3};{4})\n\tdepth\t\t{5}", wall.material, wall.x1, wall.y1, wall.x2, wall.y2, wall.depth);
                            int material = wall.material;
                            int x1 = wall.x1;
                            int x2 = wall.x2;
                            int y1 = wall.y1;
                            int y2 = wall.y2;
                            int depth = wall.depth;
                            // An id with no matching material gets the red default from
                            // getMaterialById rather than failing.
                            Wall w = new Wall(getMaterialById(material), x1, y1, x2, y2, depth);
                            Walls.Add(w);
                        }

                        foreach (var door in data.doors) {
                            Console.WriteLine("Door\n\tPoint1\t\t({0};{1})\n\tPointC\t\t({2};{3})\n\tPoint2\t\t({4};{5})", door.x1, door.y1, door.xc, door.yc, door.x2, door.y2);

                            int x1 = door.x1;
                            int y1 = door.y1;
                            int xc = door.xc;
                            int yc = door.yc;
                            int x2 = door.x2;
                            int y2 = door.y2;
                            Door d = new Door(x1, y1, xc, yc, x2, y2);
                            Doors.Add(d);
                        }

                        foreach (var label in data.labels) {
                            Console.WriteLine("Label\n\tposition: ({0};{1})\n\ttext: {2}\n\tcolor: {3}\n\tsize: {4}", label.x, label.y, label.text, label.color, label.size);
                            int x = label.x;
                            int y = label.y;
                            string text = label.text;
                            int size = label.size;
                            string color = label.color;
                            MLabel l = new MLabel(x, y, text, size, color);
                            Labels.Add(l);
                        }

                        // Only the signal-map stage is timed, and the elapsed milliseconds are
                        // printed after the loop.
                        DateTime time = DateTime.Now;
                        foreach (var signalMap in data.signals) {
                            string mac = signalMap.mac;
                            // Each grid is sized from Width and Height, which is why those are
                            // read before any signal map is built.
                            SignalMap sm = new SignalMap(mac, Width, Height);
                            foreach (var point in signalMap.points) {
                                int x = point.x;
                                int y = point.y;
                                int signal = point.signal;
                                sm.setSignal(x, y, signal);
                            }
                            // A map whose calculation hits the cycle limit is still kept; the user
                            // is only warned.
                            if(!sm.calculateSignals()) MainWindow.showAlert("Chyba", "Při výpočtu signálu mapy (" + mac + "), bylo dosaženo max. počtu výpočetních cyklů!");
                            SignalMaps.Add(sm);
                        }
                        Console.WriteLine("Time: " + ((int)(DateTime.Now - time).TotalMilliseconds).ToString() + "ms");

                        // A file without walls loads, but display will draw nothing for it.
                        if (Walls.Count > 0) allowDisplay = true;
                        Console.WriteLine("Loading done.");
                    } catch (Exception e) {
                        MainWindow.showAlert("Chyba načítání mapy", e.Message);
                    }
                }
            } catch (Exception e) {
                MainWindow.showAlert("Soubor nelze otevřít", e.Message);
            }
        }

        /// <summary>
        /// Display this map, instances and all contained data (walls, doors, signal strength)
        /// </summary>
        /// <param name="window">Window where this should be displayed</param>
        /// <param name="canvas">Reference to canvas component</param>
        public void display(Grid window, Canvas canvas, List<Client> clients) {
            if (allowDisplay) {

                // Everything is redrawn from scratch on each call, so display can be called again
                // after a resize or a client update.
                canvas.Children.Clear();


                // Count out scale of map
                this.Meritko = 1;


                // The drawable area is the first grid column's width and the first row's height.
                double canvasWidth = window.ColumnDefinitions[0].ActualWidth;
                double canvasHeight = window.RowDefinitions[0].ActualHeight;

                // A 20-unit margin on each side, subtracted twice in the scale formulas below.
                posunX = 20;
                posunY = 20;
                

                // Each axis scale is rounded down to three decimals. Example: with an 840 by 540
                // area and a 100 by 100 map, scaleX = 800/100 = 8 and scaleY = 500/100 = 5.
                double scaleX = Math.Floor(((canvasWidth - posunX*2) / this.Width)*1000)/1000;
                double scaleY = Math.Floor(((canvasHeight - posunY * 2) / this.Height)*1000)/1000;

                // Shift content
                if (scaleX < scaleY) {
                    // The smaller scale is used so the whole map fits, and the spare room on the
                    // other axis is split evenly to centre it.
                    Meritko = Math.Abs(scaleX);

                    // Move up (down) so content will be centralised
                    posunY += ((scaleY * Height) - (scaleX * Height)) / 2;
                } else if (scaleX > scaleY) {
                    Meritko = Math.Abs(scaleY);
                    // Continuing the example, Meritko becomes 5 and posunX becomes 20 + (800 -
                    // 500) / 2 = 170.
                    posunX += ((scaleX * Width) - (scaleY * Width)) / 2;
                    // Move right (left) so content will be centralised
                } else {
                    Meritko = Math.Abs(scaleX);
                }

                foreach (var wall in Walls) {
                    wall.display(canvas, Meritko, posunX, posunY);
                }

                foreach (var door in Doors) {
                    door.display(canvas, Meritko, posunX, posunY);
                }

                foreach (var label in Labels) {
                    label.display(canvas, Meritko, posunX, posunY);
                }

                foreach (var client in clients) {
                    // The flag is cleared before recalculating, so each batch of new data causes
                    // one position calculation.
                    if (client.newData) {
                        client.newData = false;
                        Console.WriteLine("Calculating new position {0}", client.Name);
                        client.calculatePosition(SignalMaps);
                    }
                    client.display(canvas, Meritko, posunX, posunY);
                }
            }
        }

        /// <summary>
        /// Return material based on its id
        /// </summary>
        /// <param name="id">id of required material</param>
        /// <returns></returns>
        public Material getMaterialById(int id) {
            // Linear search in load order; with duplicate ids, the first one loaded wins.
            foreach(var material in Materials) {
                if (material.ID == id) return material;
            }
            // Each miss creates a new default material with id 0 instead of storing it in
            // Materials.
            return new Material(0, "Default", "#FF0000");
        }

        /// <summary>
        /// Name of map
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// Width of map
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Height of map
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Scale of map
        /// </summary>
        public double Meritko { get; set; }

        /// <summary>
        /// X shift of content
        /// </summary>
        public double posunX { get; set; }

        /// <summary>
        /// Y shift of content
        /// </summary>
        public double posunY { get; set; }

        /// <summary>
        /// Tells callers whether the last successful load produced walls, which means display will
        /// draw.
        /// </summary>
        public bool isDisplay(){
            return allowDisplay;
        }

        /// <summary>
        /// List of materials
        /// </summary>
        private List<Material> Materials { get; set; }


        /// <summary>
        /// List of walls
        /// </summary>
        private List<Wall> Walls { get; set; }

        /// <summary>
        /// List of doors
        /// </summary>
        private List<Door> Doors { get; set; }

        /// <summary>
        /// List of labels
        /// </summary>
        private List<MLabel> Labels { get; set; }

        /// <summary>
        /// List of signal maps
        /// </summary>
        private List<SignalMap> SignalMaps { get; set; }
    }
}
