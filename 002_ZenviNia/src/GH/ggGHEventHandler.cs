using System.Collections.Generic;
using Grasshopper.Kernel;

namespace ZenviNia.GH
{
    /// <summary>
    /// Keeps the Grasshopper documents that are open while the add-on is loaded.
    /// </summary>
    internal class ggGHEventHandler
    {
        internal List<GH_Document> mDocuments = new List<GH_Document>();
        internal void OnDocumentAdded(GH_DocumentServer sender, GH_Document doc)
        {
            mDocuments.Add(doc);
        }
        internal void OnDocumentRemoved(GH_DocumentServer sender, GH_Document doc)
        {
            mDocuments.Remove(doc);
        }
    }
}
