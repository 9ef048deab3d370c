namespace WifiLocator
{
    /// <summary>
    /// One access point from a client's report: its MAC, strength (absolute value) and SSID.
    /// </summary>
    public class Signal
    {
        public Signal(string mac, int strength, string ssid)
        {
            MacAddress = mac;
            Strenght = strength;
            SSID = ssid;
        }

        public string MacAddress { get; }
        public int Strenght { get; }
        public string SSID { get; }
    }
}
