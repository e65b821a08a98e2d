namespace ZenviNia
{
    /// <summary>
    /// Messages go to the Rhino command line.
    /// </summary>
    internal static class ggBasic
    {
        internal static void printMessage(string message)
        {
            Rhino.RhinoApp.WriteLine(message);
        }
    }
}
