/*
 * Plain data holders for structural analysis results, with no extraction or calculation logic. The
 * ResultsExtract types carry an id list, an integer result case and the analysis model. The 1D and
 * 2D kinds add an option object and sets of Include flags that all start false. The ResultSet
 * types hold what is read back: result name, case id, unit and the ids covered, plus per-kind
 * lists of positions, values and max/min bounds. Several ResultSet types override ToString to
 * build an underscore-joined key. Result and its subclasses hold one entity's values with an
 * integer id and case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Rhino;
using Rhino.Geometry;
using Bentley.Structural.Ism.Api;

using ZenviNia.Ifc;
namespace ZenviNia.Structure
{
	namespace Results
	{
		/// <summary>
		/// Common base for the extract types. The parameterless path leaves ResultCase at -1, Model
		/// at null and Ids empty, so derived types built that way carry no case, model or ids.
		/// </summary>
		public abstract class ResultsExtract
		{
			internal StructureAnalysisModel Model = null;
			/// <summary>
			/// Returns the internal Ids list itself, not a copy, so a caller that adds or removes
			/// ids changes this object's state.
			/// </summary>
			public List<int> getIDs()
			{
				return Ids;
			}
			internal List<int> Ids = new List<int>();
			internal int ResultCase = -1;
			public ResultsExtract()
			{
			}
			/// <summary>
			/// Ids takes the caller's list reference rather than a copy, so both sides share one
			/// list. Passing null leaves Ids null, and getIDs then returns null.
			/// </summary>
			public ResultsExtract(List<int> ids, int resultcase, StructureAnalysisModel mb)
			{
				ResultCase = resultcase;
				Ids = ids;
				Model = mb;
			}
			/// <summary>
			/// The field initializer has already made Ids an empty list before this body runs, so
			/// it ends with exactly one entry, the given id.
			/// </summary>
			protected ResultsExtract(int id, int resultcase, StructureAnalysisModel mb)
			{
				ResultCase = resultcase;
				Ids.Add(id);
				Model = mb;
			}
		}
		/// <summary>
		/// Options for 1D results. The defaults are no arrows, zero offset and a scale of 1.0.
		/// </summary>
		public class Results1DOption
		{
			internal bool mArrows = false;
			internal double mOffset = 0.0;
			internal double mScaleSize = 1.0;
			public Results1DOption() {}
			/// <summary>
			/// Only mArrows is set from the argument; mOffset stays 0.0 and mScaleSize stays 1.0.
			/// </summary>
			public Results1DOption(bool absoluteVals)
			{
				mArrows = absoluteVals;
			}
		}
		/// <summary>
		/// Options for 2D results. The defaults are top, non-absolute, a floor of 0.0 and a factor
		/// of 1.0.
		/// </summary>
		public class Results2DOption
		{
			internal bool mTop = true;
			internal bool mABS = false;
			internal double mFloorValue = 0.0;
			internal double mFactor = 1.0;
			public Results2DOption(){}
			public Results2DOption(bool top, bool absoluteVals, double floor, double ceiling)
			{
				mTop = top;
				mABS = absoluteVals;
				// The floor is clamped to at least 0 and the factor to at most 1. Floor -0.5 with
				// ceiling 1.4 gives mFloorValue 0 and mFactor 1.0, while 0.2 and 0.8 pass through
				// unchanged. The factor has no lower bound, so a negative ceiling stays negative.
				mFloorValue = Math.Max(0, floor);
				mFactor = Math.Min(ceiling, 1.0);
			}
		}
		/// <summary>
		/// Adds only a 1D option slot, null until assigned. Its single constructor is
		/// parameterless, so derived 1D extracts start with no ids, case -1 and no model.
		/// </summary>
		public abstract class ResultsExtract1d : ResultsExtract 
		{
			internal Results1DOption Options = null;
			public ResultsExtract1d()
			{
			}
		}
		/// <summary>
		/// Every Include flag starts false, and no constructor here sets the flags, ids, case or
		/// model.
		/// </summary>
		public class ResultsExtract1dForce : ResultsExtract1d
		{
			internal bool IncludeAxial = false;
			internal bool IncludeShearMajor = false;
			internal bool IncludeShearMinor = false;
			internal bool IncludeTorsion = false;
			internal bool IncludeMomentMajor = false;
			internal bool IncludeMomentMinor = false;
			public ResultsExtract1dForce()
			{
			}
		}
		public class ResultsExtract1dForces : ResultsExtract1d
		{
			public ResultsExtract1dForces()
			{
			}
		}
		public class ResultsExtract2d : ResultsExtract
		{
			internal Results2DOption Options2D = null;
			public ResultsExtract2d()
			{
			}
			/// <summary>
			/// Passes ids, case and model to the base list constructor, then stores the options
			/// object by reference; null options stay null.
			/// </summary>
			public ResultsExtract2d(List<int> elements, int resultcase, Results2DOption opt, StructureAnalysisModel mb) : base(elements, resultcase, mb)
			{
				Options2D = opt;
			}
		}
		public class ResultsExtractNodeDisplacement : ResultsExtract
		{
			public ResultsExtractNodeDisplacement(List<int> ids, int resultcase, StructureAnalysisModel mb): base(ids, resultcase, mb)
			{
			}
			/// <summary>
			/// Returns a new, empty list on each call, so callers never share one result list.
			/// </summary>
			internal List<object> CreateEmptyResults()
			{
				List<object> ans = new List<object>();
				return ans;
			}
		}
		public class ResultsExtract2dPrincipalStress : ResultsExtract2d
		{
			public ResultsExtract2dPrincipalStress(){}
			public ResultsExtract2dPrincipalStress(List<int> elements, int resultcase, Results2DOption opt, StructureAnalysisModel mb) : base(elements, resultcase, opt, mb)
			{
			}
		}
		public class ResultsExtract2dProjectStress : ResultsExtract2d
		{
			internal bool IncludeSigmaX = false;
			internal bool IncludeSigmaY = false;
			internal bool IncludeTauXY = false;
			internal bool IncludeVonMises = false;
			internal bool IncludeTresca = false;
			public ResultsExtract2dProjectStress(){}
		}
		public class ResultsExtract2dDerivedStress : ResultsExtract2d
		{
			internal bool IncludeMembraneStress = false;
			internal bool IncludeBendingStress = false;
			internal bool IncludeShearStress = false;
			internal bool IncludeAxialStress = false;
			internal bool IncludeStressRatio = false;
			public ResultsExtract2dDerivedStress(){}
		}
		public class ResultsExtract2dDerivedForces : ResultsExtract2d
		{
			internal bool IncludeNx = false;
			internal bool IncludeNy = false;
			internal bool IncludeNxy = false;
			internal bool IncludeMx = false;
			internal bool IncludeMy = false;
			internal bool IncludeMxy = false;
			public ResultsExtract2dDerivedForces(){}
		}
		public class ResultsExtract2dProjectStrain : ResultsExtract2d
		{
			internal bool IncludeEpsilonX = false;
			internal bool IncludeEpsilonY = false;
			internal bool IncludeGammaXY = false;
			internal bool IncludeKappaX = false;
			internal bool IncludeKappaY = false;
			public ResultsExtract2dProjectStrain(){}
		}
		public class ResultsExtract2dDerivedStrain : ResultsExtract2d
		{
			internal bool IncludeStrainMajor = false;
			internal bool IncludeStrainMinor = false;
			internal bool IncludeStrainShear = false;
			internal bool IncludeStrainVonMises = false;
			internal bool IncludeStrainPrincipal = false;
			public ResultsExtract2dDerivedStrain(){}
		}
		public class ResultsExtractNodeReactionF : ResultsExtract
		{
			public ResultsExtractNodeReactionF(List<int> ids, int resultcase, StructureAnalysisModel mb): base(ids, resultcase, mb)
			{
			}
			/// <summary>
			/// Single-id form: the base constructor appends id to the freshly initialized Ids list.
			/// </summary>
			public ResultsExtractNodeReactionF(int id, int resultcase, StructureAnalysisModel mb): base(id, resultcase, mb)
			{
			}
			internal List<object> CreateEmptyForces()
			{
				List<object> ans = new List<object>();
				return ans;
			}
		}
		public class ResultsExtractNodeReactionM : ResultsExtract
		{
			public ResultsExtractNodeReactionM(List<int> ids, int resultcase, StructureAnalysisModel mb): base(ids, resultcase, mb)
			{
			}
			internal List<object> CreateEmptyMoments()
			{
				List<object> ans = new List<object>();
				return ans;
			}
		}
		public class ResultsExtractModalFreq : ResultsExtract
		{
			public ResultsExtractModalFreq()
			{
			}
		}
		/// <summary>
		/// Base for every returned result set. mIDs starts as an empty list, but constructors that
		/// take ids replace it with the caller's list reference.
		/// </summary>
		public class ResultSet
		{
			public string mCase = null;
			public string mResult = null;
			public string mUnit  = null;
			public List<int> mIDs = new List<int>();
			public ResultSet(){}
			/// <summary>
			/// Leaves mCase null and mIDs as the empty default list.
			/// </summary>
			public ResultSet(string result, string unit)
			{
				mResult = result;
				mUnit = unit;
			}
			public ResultSet(List<int> ids, string result, string unit)
			{
				mIDs = ids;
				mResult = result;
				mUnit = unit;
			}
			public ResultSet(List<int> ids, string caseID, string result, string unit)
			{
				mIDs = ids;
				mCase = caseID;
				mResult = result;
				mUnit = unit;
			}
			/// <summary>
			/// Joins result, case and unit with underscores; a null string concatenates as empty.
			/// Result "Disp", no case and unit "mm" give "Disp__mm".
			/// </summary>
			public override string ToString()
			{
				return mResult + "_" + mCase + "_" + mUnit;
			}
		}
		public class ResultBaseReaction : ResultSet
		{
			public double RX = 0.0, RY = 0.0, RZ = 0.0;
			public double MX = 0.0, MY = 0.0, MZ = 0.0;
			public Point3d Centre = new Point3d();
			public ResultBaseReaction(){}
			/// <summary>
			/// mIDs gets a new empty list rather than any ids. The six components and Centre are
			/// copied from the arguments.
			/// </summary>
			public ResultBaseReaction(string caseID, string result, string unit, double rx, double ry, double rz, double mx, double my, double mz, Point3d g) : base(new List<int>(), caseID, result, unit)
			{
				RX = rx;
				RY = ry;
				RZ = rz;
				MX = mx;
				MY = my;
				MZ = mz;
				Centre = g;
			}
		}
		/// <summary>
		/// Buckling output is kept as separate lists. Each list is stored by reference as passed,
		/// and nothing here checks that their lengths agree.
		/// </summary>
		public class ResultSetBucklingFactors : ResultSet
		{
			public List<StructLoads.StructLoadAggregate> mCases = new List<StructLoads.StructLoadAggregate>();
			public List<int> mModes = new List<int>();
			public List<double> mLoadFactor = new List<double>();
			public List<double> mTolerance = new List<double>();
			public List<int> mInterations = new List<int>();
			public List<StructNode> mNodeMaxTrans = new List<StructNode>();
			public List<AXIS> mTransAxis = new List<AXIS>();
			public List<StructNode> mNodeMaxRot = new List<StructNode>();
			public List<AXIS> mRotAxis = new List<AXIS>();
			/// <summary>
			/// Sets only the result name; mCase and mUnit stay null.
			/// </summary>
			public ResultSetBucklingFactors()
			{
				mResult = "Buckling";
			}
			/// <summary>
			/// No ids or case reach ResultSet from this constructor, so mIDs stays the empty
			/// default and mCase and mUnit stay null.
			/// </summary>
			public ResultSetBucklingFactors(string result, List<StructLoads.StructLoadAggregate> loadcases, List<int> modes, List<double> loadfactor, List<double> tolerance, List<int> iterations, List<StructNode> maxtrans, List<AXIS> transaxis, List<StructNode> maxrot, List<AXIS> rotaxis)
			{
				mResult = result;
				mCases = loadcases;
				mModes = modes;
				mLoadFactor = loadfactor;
				mTolerance = tolerance;
				mInterations = iterations;
				mNodeMaxTrans = maxtrans;
				mNodeMaxRot = maxrot;
				mRotAxis = rotaxis;
				mTransAxis = transaxis;
			}
		}
		public class ResultSetModalFreq : ResultSet
		{
			public List<int> mModes = new List<int>();
			public List<double> mPeriods = new List<double>();
			public List<double> mFreqs = new List<double>();
			public ResultSetModalFreq()
			{
			}
		}
		/// <summary>
		/// In the parameterless constructor the three factor lists stay null, not empty, and max
		/// and min stay 0.
		/// </summary>
		public class ResultSetFootfallSummary : ResultSet
		{
			public double mMax = 0, mMin = 0;
			public List<double> mResultsResonantResponseFactor = null;
			public List<double> mResultsTransientResponseFactor = null;
			public List<double> mResultsMaxResponseFactor = null;
			public ResultSetFootfallSummary()
			{
			}
			public ResultSetFootfallSummary(List<int> ids, string caseID, string result, string unit, List<double> resonantresponsefactors, List<double> transientresponsefactors, List<double> maxresponsefactors,  double max, double min) : base(ids, caseID, result, unit)
			{
				mResultsResonantResponseFactor = resonantresponsefactors;
				mResultsTransientResponseFactor = transientresponsefactors;
				mResultsMaxResponseFactor = maxresponsefactors;
				mMax = max;
				mMin = min;
			}
		}
		/// <summary>
		/// mResults is null unless the full constructor supplies it, while max and min default to
		/// zero vectors.
		/// </summary>
		public class ResultSetNode : ResultSet
		{
			public Vector3d mMax = new Vector3d(), mMin = new Vector3d();
			public List<Vector3d> mResults;
			public ResultSetNode(){}
			public ResultSetNode(List<int> ids, string caseID, string result, string unit, List<Vector3d> disps, Vector3d max, Vector3d min) : base(ids, caseID, result, unit)
			{
				mResults = disps;
				mMax = max;
				mMin = min;
			}
		}
		public class ResultSetUtilisationSummary : ResultSet
		{
			public double mMax = 0, mMin = 0;
			public List<List<double>> mPos = new List<List<double>>();
			public List<List<double>> mResults = new List<List<double>>();
			public ResultSetUtilisationSummary()
			{
			}
			public ResultSetUtilisationSummary(List<int> ids, string caseID, string result, string unit, List<List<double>> pos, List<List<double>> results, double max, double min) : base(ids, caseID, result, unit)
			{
				mMax = max;
				mMin = min;
				mPos = pos;
				mResults = results;
			}
		}
		public class ResultSet1dElements : ResultSet
		{
			public double mMax = 0, mMin = 0;
			public List<List<double>> mPos = new List<List<double>>();
			public List<List<double>> mResults = new List<List<double>>();
			public ResultSet1dElements(){}
			public ResultSet1dElements(List<int> ids, string caseID, string result, string unit, List<List<double>> pos, List<List<double>> results, double max, double min) : base(ids, caseID, result, unit)
			{
				mMax = max;
				mMin = min;
				mPos = pos;
				mResults = results;
			}
		}
		public class ResultSet1dElementForces : ResultSet
		{
			public List<List<double>> mPos = new List<List<double>>();
			public List<List<double>> mResultFx = new List<List<double>>();
			public List<List<double>> mResultFy = new List<List<double>>();
			public List<List<double>> mResultFz = new List<List<double>>();
			public List<List<double>> mResultMxx = new List<List<double>>();
			public List<List<double>> mResultMyy = new List<List<double>>();
			public List<List<double>> mResultMzz = new List<List<double>>();
			public ResultSet1dElementForces(){}
			public ResultSet1dElementForces(List<int> ids, string caseID, string result, string unit):base(ids, caseID, result, unit)
			{
			}
			/// <summary>
			/// Stores each component list by reference. The four-argument constructor instead
			/// leaves all seven as empty lists.
			/// </summary>
			public ResultSet1dElementForces(List<int> ids, string caseID, string result, string unit,  List<List<double>> pos, List<List<double>> resultFx, List<List<double>> resultFy, List<List<double>> resultFz, List<List<double>> resultMx, List<List<double>> resultMy, List<List<double>> resultMz) : base(ids, caseID, result, unit)
			{
				mPos = pos;
				mResultFx = resultFx;
				mResultFy = resultFy;
				mResultFz = resultFz;
				mResultMxx = resultMx;
				mResultMyy = resultMy;
				mResultMzz = resultMz;
			}
		}
		/// <summary>
		/// Unlike the other sets, mMax starts at double.MinValue and mMin at double.MaxValue. Only
		/// the six-argument constructor replaces both.
		/// </summary>
		public class ResultSet2dElementsBase : ResultSet
		{
			public double mMax = double.MinValue, mMin = double.MaxValue;
			public ResultSet2dElementsBase(){}
			public ResultSet2dElementsBase(List<int> ids, string caseID, string result, string unit) : base(ids, caseID, result, unit)
			{
			}
			public ResultSet2dElementsBase(List<int> ids, string caseID, string result, string unit, double max, double min) : base(ids, caseID, result, unit)
			{
				mMax = max;
				mMin = min;
			}
		}
		public class ResultSet2dElements : ResultSet2dElementsBase
		{
			public List<List<int>> mNodes = new List<List<int>>();
			public List<List<double>> mResults = new List<List<double>>();
			public ResultSet2dElements(){}
			public ResultSet2dElements(List<int> ids, string caseID, string result, string unit) : base(ids, caseID, result, unit)
			{
			}
			/// <summary>
			/// Passes max and min to the base, replacing its inverted defaults; nodes and results
			/// are stored by reference.
			/// </summary>
			public ResultSet2dElements(List<int> ids, string caseID, string result, string unit, List<List<int>> nodes, List<List<double>> results, double max, double min) : base(ids, caseID, result, unit, max, min)
			{
				mNodes = nodes;
				mResults = results;
			}
		}
		public class ResultSet2dElementsPrincipalStress : ResultSet2dElementsBase
		{
			public List<Point3d> mLocations;
			public List<Vector3d> mDirMax, mDirMin;
			public List<double> mStressMax, mStressMin;
			public ResultSet2dElementsPrincipalStress(){}
			/// <summary>
			/// Fixes the result name to "Stress" and the unit to an empty string. Max and min are
			/// set to 0, overriding the base's inverted defaults, and the five lists are stored as
			/// passed.
			/// </summary>
			public ResultSet2dElementsPrincipalStress(List<int> ids, string caseID, List<Point3d> locations, List<Vector3d> dirMax, List<Vector3d> dirMin, List<double> maxStresses, List<double> minStresses) : base(ids, caseID, "Stress", "", 0, 0)
			{
				mLocations = locations;
				mDirMax = dirMax;
				mDirMin = dirMin;
				mStressMax = maxStresses;
				mStressMin = minStresses;
			}
		}
		/// <summary>
		/// Fourteen utilization values, each a plain get/set over a backing field that starts at 0.
		/// </summary>
		public class ResultSetUtilization : ResultSet
		{
			double mOverall;
			double mLocalCombined;
			double mBucklingCombined;
			double mLocalAxial;
			double mLocalShearMajor;
			double mLocalShearMinor;
			double mLocalTorsion;
			double mLocalMomMajor;
			double mLocalMomMinor;
			double mBucklingAxialMajor;
			double mBucklingAxialMinor;
			double mBucklingLateralTorsion;
			double mBucklingAxialTorsion;
			double mBucklingAxialFlexuralTorsion;
			public double OverAll {  get { return mOverall
			
					; } set { mOverall = value; } }
			public double LocalCombined
			{ get
				{ return 
						mLocalCombined; 
				} 
				set { mLocalCombined = value; } 
			}
			public double BucklingCombined
			{ 
				get { return mBucklingCombined; } 
				set { mBucklingCombined = value; } 
			}
			public double LocalAxial 
			{
				get { return mLocalAxial; } 
				set { mLocalAxial = value; } 
			}
			public double LocalShearMajor { get { return mLocalShearMajor; } set { mLocalShearMajor = value; } }
			public double LocalShearMinor { get { return mLocalShearMinor; } set { mLocalShearMinor = value; } }
			public double LocalTorsion { get { return mLocalTorsion; } set { mLocalTorsion = value; } }
			public double LocalMomMajor { get { return mLocalMomMajor; } set { mLocalMomMajor = value; } }
			public double LocalMomMinor { get { return mLocalMomMinor; } set { mLocalMomMinor = value; } }
			public double BucklingAxialMajor { get { return mBucklingAxialMajor; } set { mBucklingAxialMajor = value; } }
			public double BucklingAxialMinor { get { return mBucklingAxialMinor; } set { mBucklingAxialMinor = value; } }
			public double BucklingLateralTorsion { get { return mBucklingLateralTorsion; } set { mBucklingLateralTorsion = value; } }
			public double BucklingAxialTorsion { get { return mBucklingAxialTorsion; } set { mBucklingAxialTorsion = value; } }
			public double BucklingAxialFlexuralTorsion { get { return mBucklingAxialFlexuralTorsion; } set { mBucklingAxialFlexuralTorsion = value; } }
			public ResultSetUtilization()
			{
			}
			/// <summary>
			/// Wraps the single id in a one-element list and fixes the result name "Utilization"
			/// with an empty unit.
			/// </summary>
			public ResultSetUtilization(int id, string caseID) : base(new List<int>() { id }, caseID, "Utilization", "")
			{
			}
		}
		/// <summary>
		/// mResults and mLocations stay null unless the full constructor supplies them.
		/// </summary>
		public class ResultSetStorey : ResultSet
		{
			public List<List<Vector3d>> mResults = null;
			public Vector3d mMax = new Vector3d(), mMin = new Vector3d();
			public List<List<string>> mLocations = null;
			public string mStepID = null;
			public string mStepType = null;
			public ResultSetStorey(){}
			public ResultSetStorey(List<int> ids, string caseID, string result, string unit, string stepid, string steptype, List<List<string>> locations, List<List<Vector3d>> ForcesR, Vector3d max, Vector3d min) : base(ids, caseID, result, unit)
			{
				mStepID = stepid;
				mStepType = steptype;
				mResults = ForcesR;
				mLocations = locations;
				mMax = max;
				mMin = min;
			}
			/// <summary>
			/// Adds step type and step id to the key, so different steps of one case and result get
			/// distinct strings. Result "Drift", case "C1", step type "Mode", step id "3" and unit
			/// "mm" give "Drift_C1_Mode_3_mm".
			/// </summary>
			public override string ToString()
			{
				return mResult + "_" + mCase + "_" + mStepType + "_" + mStepID + "_" + mUnit;
			}
		}
		public class ResultSetDiaphragm : ResultSet
		{
			public List<List<string>> mStories;
			public List<List<Vector3d>> mResults = null;
			public List<List<Point3d>> mLocations = null;
			public string mStepID = null;
			public string mStepType = null;
			public Vector3d mMax = new Vector3d(), mMin = new Vector3d();
			public ResultSetDiaphragm(){}
			public ResultSetDiaphragm(List<int> ids, string caseID, string result, string unit, List<List<string>> stories, string stepid, string steptype, List<List<Point3d>> locations, List<List<Vector3d>> ForcesR, Vector3d max, Vector3d min) : base(ids, caseID, result, unit)
			{
				mStories = stories;
				mStepID = stepid;
				mStepType = steptype;
				mResults = ForcesR;
				mLocations = locations;
				mMax = max;
				mMin = min;
			}
			/// <summary>
			/// Uses the same key layout as the storey set: result, case, step type, step id, unit.
			/// </summary>
			public override string ToString()
			{
				return mResult + "_" + mCase + "_" + mStepType + "_" + mStepID + "_" + mUnit;
			}
		}
		/// <summary>
		/// Base for single-entity results, with an integer id and an integer case, both set by the
		/// protected constructor.
		/// </summary>
		public abstract class Result
		{
			public int mID = 0;
			public int mCase = 0;
			protected Result(int id, int loadCase)
			{
				mID = id;
				mCase = loadCase;
			}
		}
		public class ResultNodeDisplacement : Result
		{
			internal Vector3d Displacement;
			public ResultNodeDisplacement(Int32 node, Int32 loadCase, double x, double y, double z) : base(node, loadCase)
			{
				Displacement = new Vector3d(x, y, z);
			}
			public override string ToString()
			{
				// Builds an underscore-joined string from the fixed tag, the node id, the case,
				// then X, Y and Z.
				return "ResultNodeDisplacement_" + mID.ToString() + "_" + mCase.ToString() + "_" + Displacement.X.ToString(ggBasic.ni) + "_" + Displacement.Y.ToString(ggBasic.ni) + "_" + Displacement.Z.ToString(ggBasic.ni);
			}
		}
		public class ResultNodeMass : Result
		{
			public double mMass=0, mIXX=0, mIYY=0, mIZZ=0, mIXY=0, mIYZ=0, mIZX=0;
			public string mCaseStr = "";
			/// <summary>
			/// The numeric mCase is always 0 here. The case is kept as text in mCaseStr, and
			/// ToString uses mCaseStr instead.
			/// </summary>
			public ResultNodeMass(int node, string loadCase) : base(node, 0)
			{
				mCaseStr = loadCase;
			}
			public override string ToString()
			{
				return "NodeMass_" + mID.ToString() + "_" + mCaseStr + "_" + mMass.ToString(ggBasic.ni) + "_" + mIXX.ToString(ggBasic.ni) + "_" + mIYY.ToString(ggBasic.ni) + "_" + mIZZ.ToString(ggBasic.ni) + "_" + mIXY.ToString(ggBasic.ni) + "_" + mIYZ.ToString(ggBasic.ni) + "_" + mIZX.ToString(ggBasic.ni);
			}
		}
	}
}
