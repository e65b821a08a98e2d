/*
 * An empty base class lets two kinds of meshing settings be stored under one type, so a holder can
 * keep either kind. Each subclass is just public option fields with starting values.
 */
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Runtime;

namespace ZenviNia.Structure.GSA
{
    public class MESHTOOLS
    {
        public MESHTOOLS() { }
    }
    public class CM2_MESHTOOLS : MESHTOOLS
    {
        public bool mCreateTriangles = false;
        public bool mOddElements = false;
        public bool mSplitQuads = true;
        public int mOptimumLevel = 3;
        public double mTarget = 1;
        public double mMaxGradient = 0.5;
        public double mShapeWeight = 0.6;
        public CM2_MESHTOOLS() { }
    }
    public class QUADBUILD : MESHTOOLS
    {
        public MESHGENDENSITY mDensity = MESHGENDENSITY.SPARSE;
        /// <summary>
        /// With no initializer, mStep and mSpeed start at their enum types' zero value.
        /// </summary>
        public MESHGENSTEP mStep;
        public MESHGENSPEED mSpeed;
        public QUADBUILD() { }
    }
}
