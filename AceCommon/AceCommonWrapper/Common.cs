namespace AceCommonWrapper
{
    public static class Common
    {
        /// <summary>The product's help file, which the host's help call opens at a topic.</summary>
        public const string ACE_HELPFILENAME = "AceHelp.chm";
    }
}
