/*
 * Builds and serializes the units of a project. IfcUnitAssignment holds the units and can create a
 * default set: one length unit of the caller's choice plus fixed SI units for eight other
 * quantities. ScaleSI finds a named unit by type and asks for its SIFactor. An SI unit computes
 * that factor from its prefix, while a conversion-based unit multiplies its stored value by the
 * factor of the unit it refers to, so scaling follows those links. Every class writes its
 * attributes after base.BuildStringSTEP and reads them back in the same order after
 * base.parseSTEP.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>The units of a project: length as chosen, the others SI.</summary>
	[Serializable]
	public class IfcUnitAssignment : BaseClassIfc
	{
		public enum Length { Millimetre, Centimetre, Meter, Foot, Inch }

		internal List<IfcUnit> mUnits = new List<IfcUnit>();
		public List<IfcUnit> Units { get { return mUnits; } }
		internal IfcUnitAssignment() : base() { }
		/// <summary>
		/// The assignment joins the database of the first unit, so the list must contain at least
		/// one element.
		/// </summary>
		public IfcUnitAssignment(List<IfcUnit> units) : base(((BaseClassIfc)units[0]).Database) { mUnits.AddRange(units); }
		public IfcUnitAssignment(DatabaseIfc db, Length length) : base(db)
		{
			switch (length)
			{
				case Length.Foot:
				case Length.Inch:
					// The factor for feet is 0.3048 and for inches 0.0254. Both are measured in a
					// new unprefixed SI metre created in the same database.
					IfcMeasureWithUnit factor = new IfcMeasureWithUnit("IFCLENGTHMEASURE", length == Length.Foot ? 0.3048 : 0.0254, new IfcSIUnit(db, IfcUnitEnum.LENGTHUNIT, IfcSIPrefix.NONE, IfcSIUnitName.METRE));
					// The exponents (1,0,0,0,0,0,0) mark the unit as length to the first power.
					// "FOOT" or "INCH" becomes the unit's name.
					mUnits.Add(new IfcConversionBasedUnit(new IfcDimensionalExponents(db, 1, 0, 0, 0, 0, 0, 0), IfcUnitEnum.LENGTHUNIT, length == Length.Foot ? "FOOT" : "INCH", factor));
					break;
				default:
					// Millimetre maps to MILLI, Centimetre to CENTI, and Meter, the only remaining
					// case, to no prefix.
					mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.LENGTHUNIT, length == Length.Millimetre ? IfcSIPrefix.MILLI : length == Length.Centimetre ? IfcSIPrefix.CENTI : IfcSIPrefix.NONE, IfcSIUnitName.METRE));
					break;
			}
			// The units from here on do not depend on the length choice. Area and volume stay in
			// unprefixed square and cubic metres even when length is in millimetres or feet.
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.AREAUNIT, IfcSIPrefix.NONE, IfcSIUnitName.SQUARE_METRE));
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.VOLUMEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.CUBIC_METRE));
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.PLANEANGLEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.RADIAN));
			// Mass is a KILO prefix on GRAM. SIFactor divides a gram-based factor by 1000, so this
			// unit counts as the SI base mass.
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.MASSUNIT, IfcSIPrefix.KILO, IfcSIUnitName.GRAM));
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.TIMEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.SECOND));
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.FORCEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.NEWTON));
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.PRESSUREUNIT, IfcSIPrefix.NONE, IfcSIUnitName.PASCAL));
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT, IfcSIPrefix.NONE, IfcSIUnitName.DEGREE_CELSIUS));
		}
		/// <summary>The SI value of one unit of the type: 0.001 for millimetres, 0.3048 for feet, 1 when the type has no unit here.</summary>
		public double ScaleSI(IfcUnitEnum type)
		{
			// OfType skips derived units, which have no SIFactor. When several named units share
			// the type, the first in list order wins. For a Length.Foot assignment,
			// ScaleSI(LENGTHUNIT) gives 0.3048 × 1 = 0.3048.
			IfcNamedUnit unit = mUnits.OfType<IfcNamedUnit>().FirstOrDefault(x => x.mUnitType == type);
			// A type with no named unit in the list counts as already in SI.
			return unit == null ? 1 : unit.SIFactor;
		}

		/// <summary>
		/// The units are cast to BaseClassIfc only so that ListLinksToString can write them as "#"
		/// links.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mUnits.Cast<BaseClassIfc>()); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// OfType drops linked instances that are not units, including nulls, so the list holds
			// only IfcUnit entries.
			mUnits = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x]).OfType<IfcUnit>().ToList();
		}
	}
	/// <summary>A unit of one type; an SI unit writes its Dimensions as derived ("*").</summary>
	[Serializable]
	public abstract class IfcNamedUnit : BaseClassIfc, IfcUnit
	{
		/// <summary>
		/// SI units pass null here. Their dimensions are written as "*" instead of a link.
		/// </summary>
		internal IfcDimensionalExponents mDimensions = null;
		/// <summary>
		/// LENGTHUNIT is only the starting value for the parameterless constructor. parseSTEP or
		/// the other constructor replaces it.
		/// </summary>
		internal IfcUnitEnum mUnitType = IfcUnitEnum.LENGTHUNIT;
		/// <summary>The SI value of one of this unit.</summary>
		public abstract double SIFactor { get; }
		protected IfcNamedUnit() : base() { }
		protected IfcNamedUnit(DatabaseIfc db, IfcDimensionalExponents dimensions, IfcUnitEnum type) : base(db)
		{
			mDimensions = dimensions;
			mUnitType = type;
		}

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Any IfcSIUnit writes "*", whatever mDimensions holds. The unit type is written as an
			// enumeration, such as ".LENGTHUNIT.".
			return base.BuildStringSTEP(release) + "," + (this is IfcSIUnit ? "*" : ParserSTEP.ObjToLinkString(mDimensions)) + ",." + mUnitType + ".";
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mDimensions = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcDimensionalExponents;
			// Enum.Parse is case-sensitive and throws when the text does not name an IfcUnitEnum
			// member.
			mUnitType = (IfcUnitEnum)Enum.Parse(typeof(IfcUnitEnum), ParserSTEP.StripEnum(str, ref pos, len));
		}
	}
	[Serializable]
	public class IfcSIUnit : IfcNamedUnit
	{
		internal IfcSIPrefix mPrefix = IfcSIPrefix.NONE;
		internal IfcSIUnitName mName = IfcSIUnitName.METRE;
		/// <summary>The prefix counts squared for square metres and cubed for cubic metres; a gram is 0.001 (kilogram).</summary>
		public override double SIFactor
		{
			get
			{
				// The integer value of the prefix is used as a power of ten. It is doubled for
				// SQUARE_METRE and tripled for CUBIC_METRE, so a prefix value of -3 gives 10^-3
				// for a length, 10^-6 for an area and 10^-9 for a volume.
				double factor = Math.Pow(10, (int)mPrefix * (mName == IfcSIUnitName.SQUARE_METRE ? 2 : mName == IfcSIUnitName.CUBIC_METRE ? 3 : 1));
				// The gram is not the SI base unit, so the factor is divided by 1000. With a
				// prefix value of 3 on GRAM, this gives 1000 / 1000 = 1.
				return mName == IfcSIUnitName.GRAM ? factor / 1000 : factor;
			}
		}
		internal IfcSIUnit() : base() { }
		/// <summary>
		/// An SI unit stores no dimensions object, matching the "*" written for it.
		/// </summary>
		public IfcSIUnit(DatabaseIfc db, IfcUnitEnum type, IfcSIPrefix prefix, IfcSIUnitName name) : base(db, null, type)
		{
			mPrefix = prefix;
			mName = name;
		}

		/// <summary>
		/// A prefix of NONE is written as "$" and any other as an enumeration such as ".MILLI.".
		/// The name follows, as in ".METRE.".
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + (mPrefix == IfcSIPrefix.NONE ? "$" : "." + mPrefix + ".") + ",." + mName + "."; }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			string prefix = ParserSTEP.StripEnum(str, ref pos, len);
			// "$" is read back as NONE, mirroring how BuildStringSTEP writes a missing prefix.
			mPrefix = prefix == "$" ? IfcSIPrefix.NONE : (IfcSIPrefix)Enum.Parse(typeof(IfcSIPrefix), prefix);
			mName = (IfcSIUnitName)Enum.Parse(typeof(IfcSIUnitName), ParserSTEP.StripEnum(str, ref pos, len));
		}
	}
	/// <summary>A unit defined as a measure of another unit, as a foot is 0.3048 metres.</summary>
	[Serializable]
	public class IfcConversionBasedUnit : IfcNamedUnit
	{
		internal string mName = "";
		internal IfcMeasureWithUnit mConversionFactor = null;
		/// <summary>
		/// The factor chains through the referenced unit. For a foot, 0.3048 × 1 (unprefixed metre)
		/// = 0.3048. If the reference were itself a conversion unit, its own factor would be
		/// applied in turn.
		/// </summary>
		public override double SIFactor { get { return mConversionFactor.mValueComponent * mConversionFactor.mUnitComponent.SIFactor; } }
		internal IfcConversionBasedUnit() : base() { }
		/// <summary>
		/// The unit joins the database of its conversion factor, which must therefore not be null.
		/// </summary>
		internal IfcConversionBasedUnit(IfcDimensionalExponents dimensions, IfcUnitEnum type, string name, IfcMeasureWithUnit conversionFactor) : base(conversionFactor.Database, dimensions, type)
		{
			mName = name;
			mConversionFactor = conversionFactor;
		}
		/// <summary>The dimensions follow from the unit's type: length, area, volume, mass, force or temperature.</summary>
		public IfcConversionBasedUnit(IfcUnitEnum type, string name, IfcMeasureWithUnit conversionFactor)
			: this(new IfcDimensionalExponents(conversionFactor.Database, type == IfcUnitEnum.LENGTHUNIT ? 1 : type == IfcUnitEnum.AREAUNIT ? 2 : type == IfcUnitEnum.VOLUMEUNIT ? 3 : type == IfcUnitEnum.FORCEUNIT ? 1 : 0,
				type == IfcUnitEnum.MASSUNIT || type == IfcUnitEnum.FORCEUNIT ? 1 : 0, type == IfcUnitEnum.FORCEUNIT ? -2 : 0, 0, type == IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT ? 1 : 0, 0, 0), type, name, conversionFactor) { }

		/// <summary>
		/// The name is written through StringOptional and read back through Decode, followed by the
		/// link to the conversion factor.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mName) + "," + ParserSTEP.ObjToLinkString(mConversionFactor); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mName = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mConversionFactor = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcMeasureWithUnit;
		}
	}
	/// <summary>A value with its measure type name (as IFCLENGTHMEASURE) in a unit.</summary>
	[Serializable]
	public class IfcMeasureWithUnit : BaseClassIfc
	{
		/// <summary>
		/// Holds the STEP type name written in front of the value, for example IFCLENGTHMEASURE.
		/// </summary>
		internal string mMeasureType = "";
		internal double mValueComponent = 0;
		internal IfcNamedUnit mUnitComponent = null;
		internal IfcMeasureWithUnit() : base() { }
		internal IfcMeasureWithUnit(string measureType, double value, IfcNamedUnit unit) : base(unit.Database)
		{
			mMeasureType = measureType;
			mValueComponent = value;
			mUnitComponent = unit;
		}
		/// <summary>
		/// Takes the type name and number from an IfcMeasureValue, then defers to the internal
		/// constructor.
		/// </summary>
		public IfcMeasureWithUnit(IfcMeasureValue value, IfcNamedUnit unit) : this(value.mTypeName, value.mMeasure, unit) { }
		/// <summary>A typed value as IFCLENGTHMEASURE(0.3048); NaN is "$".</summary>
		internal static string MeasureToString(string measureType, double value) { return double.IsNaN(value) ? "$" : measureType + "(" + ParserSTEP.DoubleToString(value) + ")"; }
		/// <summary>Reads a typed value written by MeasureToString.</summary>
		internal static double StripMeasure(string str, ref int pos, int len, out string measureType)
		{
			// Reads the whole field, for example "IFCLENGTHMEASURE(0.3048)", and splits it at the
			// first bracket.
			string field = ParserSTEP.StripField(str, ref pos, len);
			int bracket = field.IndexOf('(');
			// A field with no bracket, such as "$", gives an empty type name.
			measureType = bracket < 0 ? "" : field.Substring(0, bracket).Trim();
			// The closing bracket is dropped by taking Length - bracket - 2 characters. For
			// "IFCLENGTHMEASURE(0.3048)", which is 24 characters with the bracket at index 16, it
			// takes 6 characters from index 17, giving "0.3048". A field with no bracket returns
			// NaN, which MeasureToString writes back as "$".
			return bracket < 0 ? double.NaN : ParserSTEP.ParseDouble(field.Substring(bracket + 1, field.Length - bracket - 2));
		}

		/// <summary>
		/// The value goes through MeasureToString so that its type name travels with it, followed
		/// by the link to its unit.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + MeasureToString(mMeasureType, mValueComponent) + "," + ParserSTEP.ObjToLinkString(mUnitComponent); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The out argument stores the type name straight into mMeasureType, so one call
			// restores both the value and its type.
			mValueComponent = StripMeasure(str, ref pos, len, out mMeasureType);
			mUnitComponent = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcNamedUnit;
		}
	}
	[Serializable]
	public class IfcDimensionalExponents : BaseClassIfc
	{
		/// <summary>
		/// The exponents are in a fixed order: length, mass, time, electric current, thermodynamic
		/// temperature, amount of substance and luminous intensity.
		/// </summary>
		internal int[] mExponents = new int[7];
		internal IfcDimensionalExponents() : base() { }
		internal IfcDimensionalExponents(DatabaseIfc db, int length, int mass, int time, int electricCurrent, int thermodynamicTemperature, int amountOfSubstance, int luminousIntensity) : base(db)
		{
			mExponents = new int[] { length, mass, time, electricCurrent, thermodynamicTemperature, amountOfSubstance, luminousIntensity };
		}

		/// <summary>
		/// Writes each of the seven exponents as its own comma-prefixed integer field.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + string.Concat(mExponents.Select(x => "," + ParserSTEP.IntToString(x))); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// Fills the array that the parameterless constructor allocates in place. It reads
			// exactly as many integers as the array holds, seven.
			for (int i = 0; i < mExponents.Length; i++)
				mExponents[i] = ParserSTEP.StripInt(str, ref pos, len);
		}
	}
	/// <summary>A unit of a project: named or derived.</summary>
	public interface IfcUnit { }
	/// <summary>A unit made of powers of named units, as kilograms per cubic metre.</summary>
	[Serializable]
	public class IfcDerivedUnit : BaseClassIfc, IfcUnit
	{
		internal List<IfcDerivedUnitElement> mElements = new List<IfcDerivedUnitElement>();
		/// <summary>
		/// USERDEFINED is only the starting value. It is written back unchanged if nothing sets
		/// another type.
		/// </summary>
		internal IfcDerivedUnitEnum mUnitType = IfcDerivedUnitEnum.USERDEFINED;
		internal IfcDerivedUnit() : base() { }
		public IfcDerivedUnit(IfcDerivedUnitElement element, IfcDerivedUnitEnum type) : base(element.Database)
		{
			mElements.Add(element);
			mUnitType = type;
		}
		/// <summary>
		/// Builds a unit from two elements, such as a kilogram element with exponent 1 and a metre
		/// element with exponent -3.
		/// </summary>
		public IfcDerivedUnit(IfcDerivedUnitElement element1, IfcDerivedUnitElement element2, IfcDerivedUnitEnum type) : this(element1, type) { mElements.Add(element2); }
		/// <summary>
		/// The trailing "$" leaves the user-defined type name unset.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ListLinksToString(mElements) + ",." + mUnitType + ".,$"; }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mElements = ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary[x] as IfcDerivedUnitElement).ToList();
			// The match ignores case. If the text names no member, TryParse sets mUnitType to the
			// enum's zero value rather than keeping USERDEFINED.
			Enum.TryParse(ParserSTEP.StripEnum(str, ref pos, len), true, out mUnitType);
			// Skips the user-defined type name field, which this class does not keep.
			ParserSTEP.StripField(str, ref pos, len);
		}
	}
	/// <summary>A named unit to a power.</summary>
	[Serializable]
	public class IfcDerivedUnitElement : BaseClassIfc
	{
		internal IfcNamedUnit mUnit = null;
		/// <summary>
		/// An exponent of 1 means the named unit enters the derived unit once, unsquared.
		/// </summary>
		internal int mExponent = 1;
		internal IfcDerivedUnitElement() : base() { }
		public IfcDerivedUnitElement(IfcNamedUnit unit, int exponent) : base(unit.Database)
		{
			mUnit = unit;
			mExponent = exponent;
		}
		/// <summary>
		/// The unit is written as a link and the exponent as an integer, the same order in which
		/// parseSTEP reads them.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + "," + ParserSTEP.ObjToLinkString(mUnit) + "," + ParserSTEP.IntToString(mExponent); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mUnit = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcNamedUnit;
			mExponent = ParserSTEP.StripInt(str, ref pos, len);
		}
	}
}
