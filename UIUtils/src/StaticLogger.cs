namespace UIUtils
{
    /// <summary>
    /// One process-wide pair of loggers shared by every user of this library and of the app.
    /// </summary>
    public static class StaticLogger
    {
        public static ETWLogger logger = new ETWLogger();
        public static ETWForPDHS eTWForPDHS = new ETWForPDHS();
    }
}
