namespace AceDriverTest.Properties
{
    /// <summary>
    /// The program's resources: dummydb, the database file that the provider check opens.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("AceDriverTest.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static byte[] dummydb
        {
            get { return (byte[])ResourceManager.GetObject("dummydb"); }
        }
    }
}
