/*
 * Typed values are written as a type name followed by a bracketed value, and Parse reads back what
 * ValueString writes. Labels hold decoded text between quotes. Any other type is read as a real
 * and passed to Measure. Measure builds the subclass whose upper-cased class name matches the
 * type; otherwise it builds a plain IfcMeasureValue that keeps the given name. mMeasures, built
 * once from the subclasses, links the two sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>A typed value, written as its type and value: IFCLABEL('x') or IFCAREAMEASURE(0.5).</summary>
	[Serializable]
	public abstract class IfcValue
	{
		internal abstract string ValueString();
		/// <summary>
		/// Keys are upper-cased class names, e.g. "IFCAREAMEASURE" for IfcAreaMeasure; only
		/// subclasses in IfcMeasureValue's own assembly are found.
		/// </summary>
		static Dictionary<string, Type> mMeasures = typeof(IfcMeasureValue).Assembly.GetTypes().Where(x => x.IsSubclassOf(typeof(IfcMeasureValue))).ToDictionary(x => x.Name.ToUpperInvariant());
		/// <summary>Reads a value written by ValueString; "$" is null.</summary>
		internal static IfcValue Parse(string field)
		{
			// A field without a bracket, such as "$", gives null.
			int bracket = field.IndexOf('(');
			if (bracket < 0)
				return null;
			// The value lies between the first "(" and the last character: "IFCAREAMEASURE(0.5)"
			// gives type "IFCAREAMEASURE" and value "0.5".
			string type = field.Substring(0, bracket).Trim().ToUpperInvariant(), value = field.Substring(bracket + 1, field.Length - bracket - 2).Trim();
			// The value's outer quotes are dropped before decoding, so 'x' becomes x.
			if (type == "IFCLABEL")
				return new IfcLabel(ParserSTEP.Decode(value.Substring(1, value.Length - 2)));
			// "$" or "*" inside the brackets becomes NaN through ParseDouble.
			return Measure(type, ParserSTEP.ParseDouble(value));
		}
		/// <summary>A measure of that type name, of its own class where there is one.</summary>
		internal static IfcMeasureValue Measure(string typeName, double value)
		{
			Type t;
			// An unknown name keeps its given spelling, so it is written back unchanged.
			return mMeasures.TryGetValue(typeName.ToUpperInvariant(), out t) ? (IfcMeasureValue)Activator.CreateInstance(t, value) : new IfcMeasureValue(typeName, value);
		}
	}
	/// <summary>A label: text.</summary>
	[Serializable]
	public class IfcLabel : IfcValue
	{
		public string Value { get; }
		/// <summary>
		/// Null is stored as "", so ValueString always has text to encode.
		/// </summary>
		public IfcLabel(string value) { Value = value ?? ""; }
		internal override string ValueString() { return "IFCLABEL('" + ParserSTEP.Encode(Value) + "')"; }
	}
	/// <summary>A measure: a number of a measure type, such as IFCAREAMEASURE.</summary>
	[Serializable]
	public class IfcMeasureValue : IfcValue
	{
		internal string mTypeName;
		internal double mMeasure;
		public double Measure { get { return mMeasure; } }
		internal IfcMeasureValue(string typeName, double value) { mTypeName = typeName; mMeasure = value; }
		/// <summary>
		/// The name comes from the runtime class, so IfcAreaMeasure writes "IFCAREAMEASURE(...)",
		/// matching the keys of mMeasures.
		/// </summary>
		protected IfcMeasureValue(double value) : this(null, value) { mTypeName = GetType().Name.ToUpperInvariant(); }
		/// <summary>
		/// For example, 2 is written as "IFCLENGTHMEASURE(2.)".
		/// </summary>
		internal override string ValueString() { return mTypeName + "(" + ParserSTEP.DoubleToString(mMeasure) + ")"; }
	}
	[Serializable] public class IfcLengthMeasure : IfcMeasureValue { public IfcLengthMeasure(double value) : base(value) { } }
	[Serializable] public class IfcAreaMeasure : IfcMeasureValue { public IfcAreaMeasure(double value) : base(value) { } }
	[Serializable] public class IfcVolumeMeasure : IfcMeasureValue { public IfcVolumeMeasure(double value) : base(value) { } }
	[Serializable] public class IfcMassMeasure : IfcMeasureValue { public IfcMassMeasure(double value) : base(value) { } }
	[Serializable] public class IfcForceMeasure : IfcMeasureValue { public IfcForceMeasure(double value) : base(value) { } }
	[Serializable] public class IfcThermodynamicTemperatureMeasure : IfcMeasureValue { public IfcThermodynamicTemperatureMeasure(double value) : base(value) { } }
	[Serializable] public class IfcMomentOfInertiaMeasure : IfcMeasureValue { public IfcMomentOfInertiaMeasure(double value) : base(value) { } }
	[Serializable] public class IfcLinearStiffnessMeasure : IfcMeasureValue { public IfcLinearStiffnessMeasure(double value) : base(value) { } }
	[Serializable] public class IfcRotationalStiffnessMeasure : IfcMeasureValue { public IfcRotationalStiffnessMeasure(double value) : base(value) { } }
}
