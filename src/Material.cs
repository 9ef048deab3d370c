namespace WifiLocator
{
    /// <summary>
    /// A wall material from the map file; walls are drawn in its colour.
    /// </summary>
    public class Material
    {
        public Material(int id, string name, string color)
        {
            ID = id;
            Name = name;
            Color = color;
        }

        public int ID { get; }
        public string Name { get; }
        public string Color { get; }
    }
}
