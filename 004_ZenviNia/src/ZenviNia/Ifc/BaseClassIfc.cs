using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	public enum ReleaseVersion { IFC2x3, IFC4, IFC4X1, IFC4X2, IFC4X3 }
	public enum ModelView { Ifc2x3NotAssigned, Ifc4NotAssigned, Ifc4X3NotAssigned }

	/// <summary>An entity instance of an IFC database, written and read as one STEP line.</summary>
	[Serializable]
	public abstract partial class BaseClassIfc
	{
		internal int mStepId = 0;
		internal DatabaseIfc mDatabase = null;
		public int StepId { get { return mStepId; } }
		public DatabaseIfc Database { get { return mDatabase; } }
		public virtual string StepClassName { get { return GetType().Name.ToUpper(); } }
		protected BaseClassIfc() { }
		protected BaseClassIfc(DatabaseIfc db) { db.appendObject(this); }

		/// <summary>The attributes, each after a comma; a subclass appends its own to its base's.</summary>
		protected virtual string BuildStringSTEP(ReleaseVersion release) { return ""; }
		/// <summary>Reads the attributes in the order BuildStringSTEP writes them.</summary>
		internal virtual void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary) { }
		internal string StringSTEP(ReleaseVersion release)
		{
			string attributes = BuildStringSTEP(release).Trim();
			if (attributes.StartsWith(","))
				attributes = attributes.Substring(1).Trim();
			return "#" + mStepId + "=" + StepClassName + "(" + attributes + ");";
		}

		/// <summary>Removes this instance from its database; a subclass also detaches it from what refers to it.</summary>
		public bool Dispose(bool children) { return DisposeWorker(children); }
		protected virtual bool DisposeWorker(bool children)
		{
			if (mDatabase != null && mStepId > 0)
				mDatabase[mStepId] = null;
			return true;
		}
		public override string ToString() { return StringSTEP(mDatabase == null ? ReleaseVersion.IFC4 : mDatabase.Release); }
	}

	/// <summary>The instances of one IFC model, numbered from 1 by their STEP ids.</summary>
	public partial class DatabaseIfc : IEnumerable<BaseClassIfc>
	{
		internal List<BaseClassIfc> mEntities = new List<BaseClassIfc>() { null };
		internal ReleaseVersion mRelease = ReleaseVersion.IFC4;
		internal ModelView mModelView = ModelView.Ifc4NotAssigned;
		internal IfcContext mContext = null;
		public ReleaseVersion Release { get { return mRelease; } }
		public double Tolerance { get; set; } = 0.0001;
		public FactoryIfc Factory { get; }
		public IfcContext Context { get { return mContext; } }
		public IfcProject Project { get { return mContext as IfcProject; } }
		/// <summary>Metres per model length unit: 0.001 for a model in millimetres.</summary>
		public double ScaleSI { get { return mContext == null || mContext.UnitsInContext == null ? 1 : mContext.UnitsInContext.ScaleSI(IfcUnitEnum.LENGTHUNIT); } }

		public DatabaseIfc() { Factory = new FactoryIfc(this); }
		public DatabaseIfc(bool generate, ReleaseVersion release) : this() { mRelease = release; }
		public DatabaseIfc(bool generate, ModelView view) : this()
		{
			mModelView = view;
			mRelease = view == ModelView.Ifc2x3NotAssigned ? ReleaseVersion.IFC2x3 : view == ModelView.Ifc4X3NotAssigned ? ReleaseVersion.IFC4X3 : ReleaseVersion.IFC4;
		}
		public BaseClassIfc this[int stepId]
		{
			get { return stepId > 0 && stepId < mEntities.Count ? mEntities[stepId] : null; }
			set
			{
				mEntities[stepId] = value;
				if (value != null)
				{
					value.mStepId = stepId;
					value.mDatabase = this;
				}
			}
		}
		internal void appendObject(BaseClassIfc obj)
		{
			obj.mDatabase = this;
			obj.mStepId = mEntities.Count;
			mEntities.Add(obj);
		}
		public IEnumerator<BaseClassIfc> GetEnumerator() { return mEntities.Where(x => x != null).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		/// <summary>The model as a STEP (ISO 10303-21) file: header, then one line for each instance.</summary>
		public string ToSTEP(string fileName)
		{
			StringBuilder sb = new StringBuilder();
			string schema = mRelease == ReleaseVersion.IFC2x3 ? "IFC2X3" : mRelease == ReleaseVersion.IFC4X3 ? "IFC4X3" : "IFC4";
			sb.AppendLine("ISO-10303-21;");
			sb.AppendLine("HEADER;");
			sb.AppendLine("FILE_DESCRIPTION(('ViewDefinition [" + mModelView + "]'),'2;1');");
			sb.AppendLine("FILE_NAME('" + ParserSTEP.Encode(Path.GetFileName(fileName)) + "','" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss") + "',(''),(''),'ZenviNia','ZenviNia','');");
			sb.AppendLine("FILE_SCHEMA(('" + schema + "'));");
			sb.AppendLine("ENDSEC;");
			sb.AppendLine();
			sb.AppendLine("DATA;");
			foreach (BaseClassIfc e in this)
				sb.AppendLine(e.StringSTEP(mRelease));
			sb.AppendLine("ENDSEC;");
			sb.AppendLine();
			sb.AppendLine("END-ISO-10303-21;");
			return sb.ToString();
		}
		public void WriteFile(string fileName) { File.WriteAllText(fileName, ToSTEP(fileName)); }

		/// <summary>Reads a model from STEP text: every instance is made first, then given its attributes, so links may point forward.</summary>
		public static DatabaseIfc ParseString(string step)
		{
			DatabaseIfc db = new DatabaseIfc();
			int schema = step.IndexOf("FILE_SCHEMA");
			if (schema >= 0)
			{
				string name = step.Substring(schema, step.IndexOf(';', schema) - schema).ToUpperInvariant();
				db.mRelease = name.Contains("IFC2X3") ? ReleaseVersion.IFC2x3 : name.Contains("IFC4X3") ? ReleaseVersion.IFC4X3 : ReleaseVersion.IFC4;
			}
			int data = step.IndexOf("DATA;");
			if (data < 0)
				throw new InvalidDataException("No DATA section: not a STEP file");
			Dictionary<string, Type> types = typeof(BaseClassIfc).Assembly.GetTypes().Where(x => typeof(BaseClassIfc).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericType)
				.ToDictionary(x => x.Name.ToUpperInvariant());
			ConcurrentDictionary<int, BaseClassIfc> dictionary = new ConcurrentDictionary<int, BaseClassIfc>();
			dictionary[0] = null;
			List<Tuple<BaseClassIfc, string>> attributes = new List<Tuple<BaseClassIfc, string>>();
			foreach (string record in records(step, data + 5))
			{
				int eq = record.IndexOf('='), open = record.IndexOf('(');
				if (!record.StartsWith("#") || eq < 0 || open < eq)
					continue;
				int id = int.Parse(record.Substring(1, eq - 1).Trim(), ParserSTEP.NumberFormat);
				string className = record.Substring(eq + 1, open - eq - 1).Trim().ToUpperInvariant();
				Type type;
				if (!types.TryGetValue(className, out type))
					continue;
				BaseClassIfc obj = (BaseClassIfc)Activator.CreateInstance(type, true);
				while (db.mEntities.Count <= id)
					db.mEntities.Add(null);
				db[id] = obj;
				dictionary[id] = obj;
				attributes.Add(new Tuple<BaseClassIfc, string>(obj, record.Substring(open + 1, record.LastIndexOf(')') - open - 1)));
			}
			foreach (Tuple<BaseClassIfc, string> a in attributes)
			{
				int pos = 0;
				a.Item1.parseSTEP(a.Item2, ref pos, db.mRelease, a.Item2.Length, dictionary);
			}
			db.Factory.mGeometricContext = db.OfType<IfcGeometricRepresentationContext>().FirstOrDefault(x => !(x is IfcGeometricRepresentationSubContext));
			return db;
		}
		public static DatabaseIfc ReadFile(string fileName) { return ParseString(File.ReadAllText(fileName)); }
		/// <summary>The instance records of the DATA section: the text up to each semicolon outside a string.</summary>
		static IEnumerable<string> records(string step, int pos)
		{
			StringBuilder sb = new StringBuilder();
			bool quoted = false;
			for (; pos < step.Length; pos++)
			{
				char c = step[pos];
				if (c == '\'' )
					quoted = !quoted;
				if (c == ';' && !quoted)
				{
					string record = sb.ToString().Trim();
					if (record == "ENDSEC")
						yield break;
					yield return record;
					sb.Clear();
				}
				else if (quoted || (c != '\r' && c != '\n'))
					sb.Append(c);
			}
		}
	}
}

namespace ZenviNia.Ifc
{
	/// <summary>Makes the shared instances of a database: its geometric representation context and subcontexts.</summary>
	public partial class FactoryIfc
	{
		internal DatabaseIfc mDatabase;
		internal IfcGeometricRepresentationContext mGeometricContext = null;
		internal FactoryIfc(DatabaseIfc db) { mDatabase = db; }
		/// <summary>The 3D "Model" context, made when first asked for and added to the project's contexts.</summary>
		public IfcGeometricRepresentationContext GeometricContext
		{
			get
			{
				if (mGeometricContext == null)
				{
					mGeometricContext = new IfcGeometricRepresentationContext(mDatabase, 3, mDatabase.Tolerance);
					mDatabase.Context?.mRepresentationContexts.Add(mGeometricContext);
				}
				return mGeometricContext;
			}
		}
		/// <summary>A condition that holds the same as one already made is shared; a new one is named Support or Release and numbered.</summary>
		public IfcBoundaryNodeCondition FindOrCreateBoundaryNodeCondition(bool support, Triple<IfcTranslationalStiffnessSelect> translational, Triple<IfcRotationalStiffnessSelect> rotational)
		{
			IfcBoundaryNodeCondition condition = new IfcBoundaryNodeCondition() { TranslationalStiffnessX = translational.X, TranslationalStiffnessY = translational.Y, TranslationalStiffnessZ = translational.Z,
				RotationalStiffnessX = rotational.X, RotationalStiffnessY = rotational.Y, RotationalStiffnessZ = rotational.Z };
			string prefix = support ? "Support" : "Release";
			IfcBoundaryNodeCondition found = mDatabase.OfType<IfcBoundaryNodeCondition>().FirstOrDefault(x => x.Name.StartsWith(prefix) && x.Key == condition.Key);
			if (found != null)
				return found;
			condition.Name = prefix + (mDatabase.OfType<IfcBoundaryNodeCondition>().Count() + 1);
			mDatabase.appendObject(condition);
			return condition;
		}
		/// <summary>As above, from whether each freedom is rigid.</summary>
		public IfcBoundaryNodeCondition FindOrCreateBoundaryNodeCondition(bool support, bool x, bool y, bool z, bool xx, bool yy, bool zz)
		{
			return FindOrCreateBoundaryNodeCondition(support, new Triple<IfcTranslationalStiffnessSelect>(new IfcTranslationalStiffnessSelect(x), new IfcTranslationalStiffnessSelect(y), new IfcTranslationalStiffnessSelect(z)),
				new Triple<IfcRotationalStiffnessSelect>(new IfcRotationalStiffnessSelect(xx), new IfcRotationalStiffnessSelect(yy), new IfcRotationalStiffnessSelect(zz)));
		}
		IfcSIUnit mSILength = null, mSIArea = null, mSIVolume = null;
		/// <summary>The metre, square metre and cubic metre, made when first asked for.</summary>
		public IfcSIUnit SILength { get { return mSILength ?? (mSILength = new IfcSIUnit(mDatabase, IfcUnitEnum.LENGTHUNIT, IfcSIPrefix.NONE, IfcSIUnitName.METRE)); } }
		public IfcSIUnit SIArea { get { return mSIArea ?? (mSIArea = new IfcSIUnit(mDatabase, IfcUnitEnum.AREAUNIT, IfcSIPrefix.NONE, IfcSIUnitName.SQUARE_METRE)); } }
		public IfcSIUnit SIVolume { get { return mSIVolume ?? (mSIVolume = new IfcSIUnit(mDatabase, IfcUnitEnum.VOLUMEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.CUBIC_METRE)); } }
		/// <summary>The model context's subcontext of that identifier, made when first asked for.</summary>
		public IfcGeometricRepresentationSubContext SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier identifier)
		{
			IfcGeometricRepresentationSubContext sub = GeometricContext.HasSubContexts.FirstOrDefault(x => x.ContextIdentifier == identifier.ToString());
			return sub ?? new IfcGeometricRepresentationSubContext(GeometricContext, identifier);
		}
	}
}
