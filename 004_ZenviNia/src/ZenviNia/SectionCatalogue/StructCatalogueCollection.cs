/*
 * Fills a sorted map of catalogue collections on first use, then walks its three nested levels,
 * joining each title with strings loaded from embedded resources.
 */
using System.Collections.Generic;

namespace ZenviNia.SectionCatalogue
{
    public partial class StructCatalogueCollection
    {
        private SortedDictionary<string, StructRegCollection> mCatalogues;
        internal void Reset()
        {
        }
        /// <summary>
        /// Fills the map through fillCatalogueCollection only while mCatalogues is null, so later
        /// reads skip the fill.
        /// </summary>
        internal SortedDictionary<string, StructRegCollection> StructRegs
        {
            get
            {
                if (mCatalogues == null)
                    fillCatalogueCollection();
                return mCatalogues;
            }
        }
        public void getTitles()
        {
            string a = "";
            if (mCatalogues == null)
                fillCatalogueCollection();
            // Catalogues come out in the SortedDictionary's string-key order.
            foreach (StructRegCollection c in mCatalogues.Values)
            {
                a = a + c.mStrTitle + EmbeddedResourceLoader.GetResourceString(28167);
                foreach (StructPropCollection e in c.profileList.Values)
                {
                    // Each depth uses its own prefix string, and every level ends with the same
                    // trailing string.
                    a = a + EmbeddedResourceLoader.GetResourceString(28665) + e.mStrTitle + EmbeddedResourceLoader.GetResourceString(28167);
                    foreach (ZenviNia.Structure.Props.StructBaseProperties g in e.mSectLib.Values)
                        a = a + EmbeddedResourceLoader.GetResourceString(28671) + g.Title + EmbeddedResourceLoader.GetResourceString(28167);
                }
            }
        }
    }
}
