namespace FlowmeterLogger.Properties
{
    /// <summary>
    /// A strongly-typed resource class, for looking up the images of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("FlowmeterLogger.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap SmartFlow_395x80x24_BPP
        {
            get
            {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("SmartFlow_395x80x24_BPP")));
            }
        }
    }
}
