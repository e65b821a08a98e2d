/*
 * Holds the data shared by load cases and load combinations: the predefined type, the action type
 * and source, a coefficient and a purpose. The two constructors cover the two uses. One links a
 * single group to an analysis model. The other builds a LOAD_COMBINATION whose member cases are
 * grouped by factor into assignment relations. BuildStringSTEP writes the five attributes in the
 * same order that parseSTEP reads them, after the inherited attributes. DisposeWorker detaches the
 * group from the models that list it. ExportToIsmObjects turns a LOAD_CASE into an ISM load case
 * and forwards each grouped structural action to it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    [Serializable]
    public partial class IfcStructuralLoadGroup : IfcGroup
    {
        internal IfcLoadGroupTypeEnum mPredefinedType;
        internal IfcActionTypeEnum mActionType;
        internal IfcActionSourceTypeEnum mActionSource;
        /// <summary>
        /// Starts as NaN rather than 0, so an unset coefficient stays distinct from a real factor
        /// of zero. It is written through DoubleOptionalToString.
        /// </summary>
        internal double mCoefficient = double.NaN;
        /// <summary>
        /// An empty or null purpose is written as "$".
        /// </summary>
        internal string mPurpose = "";
        /// <summary>
        /// Only the single-group constructor adds to this list. The combination constructor leaves
        /// it empty.
        /// </summary>
        internal List<IfcStructuralAnalysisModel> mLoadGroupFor = new List<IfcStructuralAnalysisModel>();
        internal IfcStructuralResultGroup mSourceOfResultGroup;
        /// <summary>
        /// Without a database, the type is checked as if the release were IFC4X3.
        /// </summary>
        public IfcLoadGroupTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = validPredefinedType(value, Database == null ? ReleaseVersion.IFC4X3 : Database.Release); } }
        public IfcActionTypeEnum ActionType { get { return mActionType; } set { mActionType = value; } }
        public IfcActionSourceTypeEnum ActionSource { get { return mActionSource; } set { mActionSource = value; } }
        public double Coefficient { get { return mCoefficient; } set { mCoefficient = value; } }
        public string Purpose { get { return mPurpose; } set { mPurpose = value; } }
        internal IfcStructuralLoadGroup() : base() { }
        /// <summary>
        /// PredefinedType is set after the base constructor has set Database, so the setter checks
        /// it against the database's release.
        /// </summary>
        public IfcStructuralLoadGroup(IfcStructuralAnalysisModel sm, string name, IfcLoadGroupTypeEnum type) : base(sm.Database, name)
        {
            mLoadGroupFor.Add(sm);
            sm.addResultGroup(this);
            PredefinedType = type;
        }
        /// <summary>
        /// A combination's purpose is only ever "ULS" or "SLS", chosen by the flag.
        /// </summary>
        public IfcStructuralLoadGroup(IfcStructuralAnalysisModel sm, string name, List<double> factors, List<IfcStructuralLoadGroup> cases, bool ULS) : base(sm.Database, name)
        {
            PredefinedType = IfcLoadGroupTypeEnum.LOAD_COMBINATION;
            sm.addResultGroup(this);
            mPurpose = ULS ? "ULS" : "SLS";
            // Consecutive cases whose factors agree within Database.Tolerance share one relation.
            // Cases beyond the end of factors reuse the last factor. For example, factors [1.35,
            // 1.35, 1.5] with cases A, B and C give (A, B) at 1.35 and (C) at 1.5. Equal factors
            // that are not next to each other end up in separate relations.
            if (factors != null && factors.Count > 0)
            {
                double factor = factors[0];
                List<IfcObjectDefinition> related = new List<IfcObjectDefinition>();
                for (int i = 0; i < cases.Count; i++)
                {
                    double d = factors.Count > i ? factors[i] : factor;
                    if (Math.Abs(d - factor) > Database.Tolerance)
                    {
                        // This closes the current run at its factor before a new run starts with
                        // d.
                        new IfcRelAssignsToGroupByFactor(related, this, factor);
                        related = new List<IfcObjectDefinition>();
                        factor = d;
                    }
                    related.Add(cases[i]);
                }
                // This emits the final run, which the loop itself never closes.
                new IfcRelAssignsToGroupByFactor(related, this, factor);
            }
            else
                new IfcRelAssignsToGroupByFactor(cases.ConvertAll(x => (IfcObjectDefinition)x), this, 1);
        }
        /// <summary>
        /// LOAD_COMBINATION_GROUP exists only in IFC2x3; later releases take it as NOTDEFINED.
        /// </summary>
        internal static IfcLoadGroupTypeEnum validPredefinedType(IfcLoadGroupTypeEnum type, ReleaseVersion release)
        {
            // This is applied by the PredefinedType setter.
            if (type == IfcLoadGroupTypeEnum.LOAD_COMBINATION_GROUP && release > ReleaseVersion.IFC2x3)
                return IfcLoadGroupTypeEnum.NOTDEFINED;
            return type;
        }
        protected override bool DisposeWorker(bool children)
        {
            // The loop runs over a copy of the list of models, and each model's mLoadedBy drops
            // this group.
            foreach (IfcStructuralAnalysisModel sa in mLoadGroupFor.ToList())
                sa.mLoadedBy.Remove(this);
            return base.DisposeWorker(children);
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // The order is type, action type, action source, coefficient, then purpose. The enum
            // values are wrapped in dots as STEP enumeration tokens, and the purpose is encoded
            // and quoted.
            return base.BuildStringSTEP(release) + ",." + mPredefinedType.ToString() + ".,." + mActionType.ToString() + ".,." + mActionSource.ToString() + ".," + ParserSTEP.DoubleOptionalToString(mCoefficient) + (string.IsNullOrEmpty(mPurpose) ? ",$" : ",'" + ParserSTEP.Encode(mPurpose) + "'");
        }
        internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.parseSTEP(str, ref pos, release, len, dictionary);
            // The dots are stripped and the match ignores case. A token that does not match leaves
            // the default enum value, because TryParse sets its out argument to the default when
            // it fails.
            Enum.TryParse<IfcLoadGroupTypeEnum>(ParserSTEP.StripField(str, ref pos, len).Replace("."  , ""), true, out mPredefinedType);
            Enum.TryParse<IfcActionTypeEnum>(ParserSTEP.StripField(str, ref pos, len).Replace("."  , ""), true, out mActionType);
            Enum.TryParse<IfcActionSourceTypeEnum>(ParserSTEP.StripField(str, ref pos, len).Replace("."  , ""), true, out mActionSource);
            // The coefficient is read here, and the purpose is read next as a decoded string, so
            // the field order matches BuildStringSTEP.
            mCoefficient = ParserSTEP.StripDouble(str, ref pos, len);
            mPurpose = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
        }
        internal List<Bentley.Structural.Ism.Api_8_0.IIsmObject> ExportToIsmObjects(Bentley.Structural.Ism.Api_8_0.IIsmApi ism, Bentley.Structural.Ism.Api_8_0.IIsmModel model, Rhino.Geometry.Transform t)
        {
            List<Bentley.Structural.Ism.Api_8_0.IIsmObject> ret = new List<Bentley.Structural.Ism.Api_8_0.IIsmObject>();

            // Only LOAD_CASE groups create an ISM load case, keyed by GlobalId. For any other
            // type, nothing is sent to the model.
            Bentley.Structural.Ism.Api_8_0.IIsmLoadCase smCase = mPredefinedType == IfcLoadGroupTypeEnum.LOAD_CASE ? model.AddLoadCase(GlobalId) : null;
            if (smCase != null)
            {
                smCase.Name = Name;
                smCase.LoadCause = ToIsmLoadCause(mActionSource);
                IfcStructuralLoadCase classicIFC = this as IfcStructuralLoadCase;
                if(classicIFC != null)
                {
                    // Self-weight is flagged when the vector is longer than the tolerance. For
                    // example, (0, 0, -1) has length 1, so it turns the flag on.
                    Rhino.Geometry.Vector3d selfweight = classicIFC.SelfWeightVector;
                    if (selfweight.Length > Database.Tolerance)
                        smCase.IncludesSelfWeightLoads = true;
                }
                // Actions are collected from the related objects of every grouping relation.
                // Related objects that are not structural actions are skipped.
                foreach (IfcStructuralAction s in mIsGroupedBy.SelectMany(x => x.RelatedObjects).OfType<IfcStructuralAction>())
                    s.exportAction(smCase);
            }
            return ret;
        }
        /// <summary>
        /// Each listed action source maps to its ISM cause. Any source not listed, including
        /// NOTDEFINED, maps to ismLUOther.
        /// </summary>
        internal static Bentley.Structural.Ism.Api_8_0.IsmLoadCause ToIsmLoadCause(IfcActionSourceTypeEnum aa)
        {
            switch (aa)
            {
                default:
                    return Bentley.Structural.Ism.Api_8_0.IsmLoadCause.ismLUOther;
                case IfcActionSourceTypeEnum.DEAD_G:
                    return Bentley.Structural.Ism.Api_8_0.IsmLoadCause.ismLUPermanent;
                case IfcActionSourceTypeEnum.LIVE_Q:
                    return Bentley.Structural.Ism.Api_8_0.IsmLoadCause.ismLULive;
                case IfcActionSourceTypeEnum.SNOW_S:
                    return Bentley.Structural.Ism.Api_8_0.IsmLoadCause.ismLUSnow;
                case IfcActionSourceTypeEnum.WIND_W:
                    return Bentley.Structural.Ism.Api_8_0.IsmLoadCause.ismLUWind;
                case IfcActionSourceTypeEnum.PRESTRESSING_P:
                    return Bentley.Structural.Ism.Api_8_0.IsmLoadCause.ismLUPrestress;
                case IfcActionSourceTypeEnum.SETTLEMENT_U:
                    return Bentley.Structural.Ism.Api_8_0.IsmLoadCause.ismLUSupportSettlement;
                case IfcActionSourceTypeEnum.TEMPERATURE_T:
                    return Bentley.Structural.Ism.Api_8_0.IsmLoadCause.ismLUTemperatureRise;
                case IfcActionSourceTypeEnum.EARTHQUAKE_E:
                    return Bentley.Structural.Ism.Api_8_0.IsmLoadCause.ismLUEarthquake;
            }
        }

    }
}
