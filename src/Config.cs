namespace FlowmeterLogger
{
    /// <summary>
    /// One settings slot: the XML element it is saved under and its text.
    /// </summary>
    public class Config
    {
        public string Name;
        public string Content = null;

        public Config(string name)
        {
            Name = name;
        }
    }
}
