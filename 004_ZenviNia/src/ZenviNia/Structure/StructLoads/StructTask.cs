/*
 * Describes an analysis task: its number, the result quantities it asks for and its analysis
 * cases. GetSolutionLabel writes the "&SOLUTION" line for a solution kind. Result holds one flag
 * per output quantity and renders the enabled ones as keywords. StructAnalysisCase links a named
 * case to a task through TaskId.
 */
using System.Collections.Generic;

namespace ZenviNia.Structure.StructLoads
{
    public class StructTask : StructObj
    {
        internal int TaskNumber = 0; 
        /// <summary>
        /// Each task starts with the default output selection of the parameterless Result
        /// constructor.
        /// </summary>
        public Result mResult = new Result();
        internal List<StructAnalysisCase> analysisCases = new List<StructAnalysisCase>();
        public StructTask() : base() { }

        internal StructTask(int id, string name, int taskid) : base(id, name) { TaskNumber = taskid; }

        internal static StructTask Parse(string str)
        {
            return FromFields(StructObj.getFields(str));
        }
        internal static StructTask FromFields(List<string> fields)
        {
            return null;
        }
        /// <summary>
        /// Three solution kinds have fixed labels, STATIC_PD reads resource string 19104, and any
        /// other kind uses its enum name. For example, MODAL_PD gives "&amp;SOLUTION DYNAMIC
        /// modal".
        /// </summary>
        internal string GetSolutionLabel(SOLUTION sol)
        {
            string s;
            switch (sol)
            {
                case SOLUTION.MODAL_PD:
                    s = "DYNAMIC modal";
                    break;
                case SOLUTION.RITZ_PD:
                    s = "DYNAMIC RITZ";
                    break;
                case SOLUTION.STATIC_NL_PD:
                    s = "STATIC non-linear";
                    break;
                case SOLUTION.STATIC_PD:
                    s = EmbeddedResourceLoader.GetResourceString(19104);
                    break;
                default:
                    s = sol.ToString();
                    break;
            }
            return "&SOLUTION " + s;
        }
    }

    public class Result
    {
        internal bool Displacements = false;
        internal bool Velocities = false;
        internal bool Accelerations = false;
        internal bool Reactions = false;
        internal bool Constraints = false;
        internal bool Mass = false;
        internal bool ElementDisplacements = false;
        internal bool ForcesAndMoments = false;
        internal bool NdForcesAndMoments = false;
        internal bool ShellStresses = false;
        internal bool QuadStressesGlobal = false;
        internal bool BrickStresses = false;
        internal bool HexStressesGlobal = false;
        internal bool StrainEnergy = false;
        /// <summary>
        /// The default switches on nine of the fourteen quantities. Velocities, accelerations,
        /// mass, brick stresses and hex global stresses stay off.
        /// </summary>
        public Result()
        {
            Displacements = true;    //DISPLACEMENTS
            Velocities = false;
            Accelerations = false;
            Reactions = true;   //REACTIONS
            Constraints = true; //CONSTRAINTS
            Mass = false;
            ElementDisplacements = true; //ELEMENT_DISPLACEMENTS
            ForcesAndMoments = true; //FORCES_AND_MOMENTS
            NdForcesAndMoments = true; //ND_FORCES_NQ_AND_MOMENTS

            ShellStresses = true; //S2D_STRESSES
            QuadStressesGlobal = true; //Q2D_STRESSES_GLOBAL
            BrickStresses = false; //B3D_STRESSES
            HexStressesGlobal = false; //H3D_STRESSES_GLOBAL
            StrainEnergy = true; //U_STRAIN_ENERGY
        }
        /// <summary>
        /// The parameters follow field order; since most share a field's name, this. is needed to
        /// assign the fields.
        /// </summary>
        public Result(bool displacements, bool Velocities, bool Accelerations, bool Reactions, bool Constraints, bool Mass,
            bool ElementDisplacements, bool ForcesAndMoments, bool NDforcesNQAndMoments, bool S2DStresses, bool Q2DStressesGlobal, bool B3DStresses,
            bool H3DStressesGlobal, bool UStrainEnergy)
        {
            this.Displacements = displacements;
            this.Velocities = Velocities;
            this.Accelerations = Accelerations;
            this.Reactions = Reactions;
            this.Constraints = Constraints;
            this.Mass = Mass;
            this.ElementDisplacements = ElementDisplacements;
            this.ForcesAndMoments = ForcesAndMoments;
            this.NdForcesAndMoments = NDforcesNQAndMoments;
            this.ShellStresses = S2DStresses;
            this.QuadStressesGlobal = Q2DStressesGlobal;
            this.BrickStresses = B3DStresses;
            this.HexStressesGlobal = H3DStressesGlobal;
            this.StrainEnergy = UStrainEnergy;
        }
        /// <summary>
        /// Each enabled flag adds its keyword with a leading space, in fixed order. The defaults
        /// give " DISPLACEMENTS REACTIONS CONSTRAINTS ELEMENT_DISPLACEMENTS FORCES_AND_MOMENTS
        /// ND_FORCES_NQ_AND_MOMENTS S2D_STRESSES Q2D_STRESSES_GLOBAL U_STRAIN_ENERGY", and all
        /// flags off gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return (Displacements ? " DISPLACEMENTS" : "") + (Velocities ? " VELOCITIES" : "") + (Accelerations ? " ACCELERATIONS" : "")
                + (Reactions ? " REACTIONS" : "") + (Constraints ? " CONSTRAINTS" : "") + (Mass ? " MASS" : "") + (ElementDisplacements ? " ELEMENT_DISPLACEMENTS" : "")
                + (ForcesAndMoments ? " FORCES_AND_MOMENTS" : "") + (NdForcesAndMoments ? " ND_FORCES_NQ_AND_MOMENTS" : "") + (ShellStresses ? " S2D_STRESSES" : "")
                + (QuadStressesGlobal ? " Q2D_STRESSES_GLOBAL" : "") + (BrickStresses ? " B3D_STRESSES" : "") + (HexStressesGlobal ? " H3D_STRESSES_GLOBAL" : "")
                + (StrainEnergy ? " U_STRAIN_ENERGY" : "");
        }
    }

    /// <summary>
    /// A named case tied to a task by TaskId, with a description; the copy constructor carries both
    /// over.
    /// </summary>
    public class StructAnalysisCase : StructLoadAggregate
    {
        internal string Description = "";
        internal int TaskId = 0;
        public StructAnalysisCase() : base() { }
        public StructAnalysisCase(StructAnalysisCase c) : base(c) { Description = c.Description; TaskId = c.TaskId; }
        public StructAnalysisCase(int id, string name, int taskID, string desc) : base(id, name) { TaskId = taskID; Description = desc; }
    }
}
