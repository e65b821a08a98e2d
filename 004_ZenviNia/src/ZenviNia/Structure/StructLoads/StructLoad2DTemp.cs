/*
 * Models a temperature load on elements in one of three forms, a constant value, a top and bottom
 * gradient, or a general set of top and bottom pairs, and writes it to an IFC load case. The
 * constructors choose LoadType from the values given, and the base LoadValue holds the first top
 * value in every form.
 */
using ZenviNia.Ifc;

using System.Collections.Generic;


namespace ZenviNia.Structure.StructLoads
{
    public class StructLoad2DTemp : StructLoad
    {
        public enum TYPE { CONS, Gradient, GEN }

        internal TYPE LoadType;
        /// <summary>
        /// Top4 and Bottom4 start as NaN and are set only by the ten-value constructor; the other
        /// values default to zero.
        /// </summary>
        internal double Bottom1, Top2, Bottom2, Top3, Bottom3, Top4 = double.NaN, Bottom4 = double.NaN;

        public StructLoad2DTemp(string list, int caseID, double load) : base(list, caseID, load) { LoadType = TYPE.CONS; }
        public StructLoad2DTemp(string list, int caseID, double top, double bottom) : base(list, caseID, top)
        {
            // A NaN bottom means no gradient: top 20 with bottom NaN is CONS, top 20 with bottom 5
            // is Gradient.
            LoadType = double.IsNaN(bottom) ? TYPE.CONS : TYPE.Gradient;
            Bottom1 = bottom;
        }
        public StructLoad2DTemp(string list, int caseID, double top1, double bottom1, double top2, double bottom2, double top3, double bottom3) : base(list, caseID, top1)
        {
            LoadType = TYPE.GEN;
            Bottom1 = bottom1;
            Top2 = top2;
            Bottom2 = bottom2;
            Top3 = top3;
            Bottom3 = bottom3;
        }
        public StructLoad2DTemp(string list, int caseID, double top1, double bottom1, double top2, double bottom2, double top3, double bottom3, double top4, double bottom4) : this(list, caseID, top1, bottom1, top2, bottom2, top3, bottom3)
        {
            Top4 = top4;
            Bottom4 = bottom4;
        }
        internal static StructLoad2DTemp Parse(string str, StructureModel.ScaleFactors scale) { return FromFields3(getFields(str), scale); }
        internal static StructLoad2DTemp FromFields3(List<string> words, StructureModel.ScaleFactors scale)
        {
            return null;
        }

        internal override void AddToIfcModel(IfcStructuralAnalysisModel model, IfcStructuralLoadCase lc)
        {
            // Only LoadValue enters the IFC temperature entity, with zeros for its other two
            // numbers, and it is added as a constant load on the curve members.
            IfcStructuralLoadTemperature nodeLoadTemp = new IfcStructuralLoadTemperature(model.m_db, LoadValue, 0, 0) { Name = mId };
            lc.addLoad(mId, GetCurveMembers(), nodeLoadTemp, true, false, IfcStructuralCurveActivityTypeEnum.CONST, new List<int>());
        }
    }
}
