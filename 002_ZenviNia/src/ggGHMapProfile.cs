/*
 * Defines a Grasshopper component for pairing an application's profile name with an IFC profile.
 * Alongside it are the ProfileMap data type and a Goo wrapper that lets that data travel along
 * Grasshopper wires. ggMapProfile reads a name and a profile string. ProfileMap holds a name and
 * an IfcProfileDef, and GH_ProfileMap wraps one ProfileMap for display and duplication.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using ZenviNia.Ifc;
using ZenviNia.GH;

namespace ZenviNia
{
    public class ggMapProfile : GH_Component
    {
        public override Guid ComponentGuid  { get { return new Guid("{A328A862-B3D0-4B85-8ABD-AEFBD650F354}"); } }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.logo_ifc24x24; } }
        public ggMapProfile() : base(ggGH.mPref + "MapProfile", "ggMP", "Map a profile to an IFC profile", 
            ggGH.mGHCat, ggGH.mGHSubCat)
        {
            Hidden = true;
        }
        public override GH_Exposure Exposure
        {
            get
            {
                // Hidden exposure keeps the component off the toolbar entirely.
                return GH_Exposure.hidden;
            }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of Profile in Application", GH_ParamAccess.item);
            pManager.AddTextParameter("Profile", "P", "Profile to Adopt, IFC string or name", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Map", "M", "Profile Map", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                string strName = "";
                string strProf = "";
                // A missing Name ends the solve early. The Profile read is not checked, so strProf
                // stays empty when that input is unset.
                if (!DA.GetData<string>(0, ref strName))
                    return;
                DA.GetData<string>(1, ref strProf);
            }
            catch (Exception e)
            {
                // Any exception becomes an error message on the component, with the stack trace
                // appended to the exception text.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message + e.StackTrace);
            }
            return;
        }
    }
    public class ProfileMap
    {
        public IfcProfileDef Profile = null;
        public string Name = "";
        public ProfileMap() { }
    }
    public class GH_ProfileMap : GH_Goo<ProfileMap>
    {
        public GH_ProfileMap() : base(new ProfileMap()) { }
        public GH_ProfileMap(ProfileMap a) : base(a) { }
        /// <summary>
        /// Passes the same ProfileMap instance on, so the duplicate and the source share Name and
        /// Profile.
        /// </summary>
        public GH_ProfileMap(GH_ProfileMap a) : base(a.Value) { }
        public override bool CastTo<Q>(ref Q target)
        {
            // Every cast out of this type reports failure and leaves target at its default value.
            target = default(Q);
            return false;
        }
        /// <summary>
        /// Example: a map named HEA200 with no profile displays as "HEA200 : ".
        /// </summary>
        public override string ToString() { return Value.Name + " : " + (Value.Profile == null ? "" : Value.Profile.ToString()); }
        public override IGH_Goo Duplicate() { return new GH_ProfileMap(this); }
        public override bool IsValid  { get { return true; } }
        public override string TypeDescription { get { return "Profile Map"; } }
        public override string TypeName {  get { return "ProfileMap"; } }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return false;
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return true;
        }
    }
}
