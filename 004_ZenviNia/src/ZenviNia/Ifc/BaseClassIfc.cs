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
		/// <summary>The model context's subcontext of that identifier, made when first asked for.</summary>
		public IfcGeometricRepresentationSubContext SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier identifier)
		{
			IfcGeometricRepresentationSubContext sub = GeometricContext.HasSubContexts.FirstOrDefault(x => x.ContextIdentifier == identifier.ToString());
			return sub ?? new IfcGeometricRepresentationSubContext(GeometricContext, identifier);
		}
	}
}
