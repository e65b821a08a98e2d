// Members of IfcStructuralLoadGroup that no job reaches and that need a whole other subsystem (duplication, JSON or XML,
// the structural model, relocation): kept unchanged, outside the build (see README.md).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    public partial class IfcStructuralLoadGroup
    {
        internal IfcStructuralLoadGroup(DatabaseIfc db, IfcStructuralLoadGroup c, DuplicateOptions options) : base(db, c, options)
        {
            PredefinedType = c.PredefinedType;
            mActionType = c.mActionType;
            mActionSource = c.mActionSource;
            mCoefficient = c.mCoefficient;
            mPurpose = c.mPurpose;
            foreach (IfcStructuralAnalysisModel sa in c.mLoadGroupFor)
                db.Factory.Duplicate(sa, options).addResultGroup(this);
            if (mSourceOfResultGroup != null)
                db.Factory.duplicate(mSourceOfResultGroup, options);
        }
        /// <summary>
        /// Returns the position of this group's load case in sm.StaadModel.m_LoadCases, creating
        /// and filling the case on the first call; index is the fallback case number.
        /// </summary>
        internal int GetOrCreateLoadCase(ZenviNia.Structure.StructureAnalysisModel sm, int index)
        {
            // Only an IfcStructuralLoadCase carries a self-weight vector; any other group uses the
            // zero vector, which skips the gravity load below.
            IfcStructuralLoadCase classicIFC = this as IfcStructuralLoadCase;
            Rhino.Geometry.Vector3d sw = classicIFC == null ? Rhino.Geometry.Vector3d.Zero : classicIFC.SelfWeightVector;
            int ind = index;
            // A Description that parses as an integer replaces index only when no case sits at
            // that number yet. For example, Description "7" with case 7 empty gives ind 7; if case
            // 7 exists, ind stays index.
            if(int.TryParse(Description, out int descriptionIndex))
            {
                if(sm.StaadModel.m_LoadCases[descriptionIndex] == null)
                    ind = descriptionIndex;
            }
            ZenviNia.Structure.StructLoads.StructLoadCase lc = sm.StaadModel.m_LoadCases[ind];
            // An existing case at ind is returned as is, without exporting actions again, so
            // repeated calls do not add the same loads twice.
            if (lc != null)
                return sm.StaadModel.m_LoadCases.indexOf(ind);
            lc = new ZenviNia.Structure.StructLoads.StructLoadCase(ind, Name, ZenviNia.Structure.StructLoads.StructLoadCase.TypeFromActionSource(mActionSource), false) { Description = Description };
            // A self-weight gravity load is added only when the self-weight vector has a nonzero
            // vertical component.
            if (Math.Abs(sw.Z) > 0)
            {
                ZenviNia.Structure.StructLoads.StructLoadGravity load = new ZenviNia.Structure.StructLoads.StructLoadGravity(" - Self weight", index, classicIFC.SelfWeightVector) { Name = Name };
                load.m_LoadCaseNatural = sm.StaadModel.m_LoadNaturals.indexOf(1);
                sm.StaadModel.m_LoadNaturals.Add(load);
            }

            sm.StaadModel.m_LoadCases.Add(lc);
            if (classicIFC != null)
                classicIFC.mLoadCase = lc;

            // The conversion factors keep their defaults when the context has no unit assignment;
            // otherwise each is the SI scale of the matching force, torque, linear-force or
            // planar-force unit.
            IfcStructuralAction.ForceConversions forceconversions = new IfcStructuralAction.ForceConversions();
            IfcUnitAssignment ua = dsq.Context.UnitsInContext;
            if (ua != null)
            {
                forceconversions.siForce = ua.ScaleSI(IfcUnitEnum.FORCEUNIT);
                forceconversions.siTorque = ua.ScaleSI(IfcDerivedUnitEnum.TORQUEUNIT);
                forceconversions.siLinearConversion = ua.ScaleSI(IfcDerivedUnitEnum.LINEARFORCEUNIT);
                forceconversions.siPlanarConversion = ua.ScaleSI(IfcDerivedUnitEnum.PLANARFORCEUNIT);
            }
            // Every structural action among the objects related through this group's grouping
            // relations is exported into lc. ToList takes a snapshot before any export runs.
            foreach (IfcStructuralAction s in mIsGroupedBy.SelectMany(x => x.RelatedObjects).OfType<IfcStructuralAction>().ToList())
                s.exportAction(lc, forceconversions);
            return sm.StaadModel.m_LoadCases.indexOf(ind);
        }
    }
}
