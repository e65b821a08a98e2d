/*
 * A set of region settings is a mutable group of public fields, each with a starting value, plus a
 * copy constructor that starts a new set from an existing one.
 */
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Runtime;
using System.Drawing;

namespace ZenviNia.Structure.GSA
{
    public class RegionAttributes
    {
        public string mName = "";
        public Color mCol = Color.Empty;
        public REGIONTYPE mType = REGIONTYPE.TWOD_MESH;
        public double mElementSize = 0.1;
        public MESHGenElem mElem = null;
        public MESHGENCAD mCad = null;
        public MESHINGOPTION mOption = null;
        public int mLoID = 1;
        /// <summary>
        /// Each new instance gets its own CM2_MESHTOOLS until a copy replaces it.
        /// </summary>
        public MESHTOOLS mMeshTools = new CM2_MESHTOOLS();
        public MESHGENBANDWIDTH mBandWidth = MESHGENBANDWIDTH.NO;
        public MESHGENOFFSET mOffset = MESHGENOFFSET.NO;
        public MESHGENMEMB mMemb = MESHGENMEMB.NO;
        public MESHGENSS mSoilSpring = MESHGENSS.NO;
        public int mGrid = 0;
        public bool mQuadMesh = true;
        public RegionAttributes() { }
        /// <summary>
        /// mName, mCol, mElementSize, mLoID and mQuadMesh are not copied, so they keep their
        /// initializer values.
        /// </summary>
        public RegionAttributes(RegionAttributes atts)
        {
            mType = atts.mType;
            // These reference fields are shared with the source set, so changing the tools object
            // through one set shows in both.
            mMeshTools = atts.mMeshTools;
            mElem = atts.mElem;
            mCad = atts.mCad;
            mBandWidth = atts.mBandWidth;
            mOffset = atts.mOffset;
            mMemb = atts.mMemb;
            mSoilSpring = atts.mSoilSpring;
            mOption = atts.mOption;
            mGrid = atts.mGrid;
        }
    }
}
