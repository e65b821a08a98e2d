/*
 * Address entities that write themselves as a list of STEP arguments and read the same list back.
 * IfcAddress emits its base fields, then an unset Purpose, then Description and
 * UserDefinedPurpose. IfcPostalAddress appends the internal location, the address lines as a list
 * of quoted strings, the postal box, town, region, postal code and country. Each parseSTEP calls
 * its base first, so the shared cursor pos moves past the parent's fields before this class reads
 * its own, in the order BuildStringSTEP writes them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	/// <summary>An address; its Purpose is always written unset.</summary>
	[Serializable]
	public abstract class IfcAddress : BaseClassIfc
	{
		internal string mDescription = "", mUserDefinedPurpose = "";
		protected IfcAddress() : base() { }
		protected IfcAddress(DatabaseIfc db) : base(db) { }

		protected override string BuildStringSTEP(ReleaseVersion release) { return base.BuildStringSTEP(release) + ",$," + ParserSTEP.StringOptional(mDescription) + "," + ParserSTEP.StringOptional(mUserDefinedPurpose); }
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			// The Purpose field is read and discarded. This keeps the cursor aligned with the "$"
			// the builder writes in its place.
			ParserSTEP.StripField(str, ref pos, len);
			mDescription = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mUserDefinedPurpose = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
	/// <summary>A postal address; no address lines are written "$".</summary>
	[Serializable]
	public class IfcPostalAddress : IfcAddress
	{
		internal string mInternalLocation = "", mPostalBox = "", mTown = "", mRegion = "", mPostalCode = "", mCountry = "";
		internal List<string> mAddressLines = new List<string>();
		public string Town { get { return mTown; } set { mTown = value; } }
		public string Country { get { return mCountry; } set { mCountry = value; } }
		public string PostalCode { get { return mPostalCode; } set { mPostalCode = value; } }
		public List<string> AddressLines { get { return mAddressLines; } }
		internal IfcPostalAddress() : base() { }
		public IfcPostalAddress(DatabaseIfc db) : base(db) { }

		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// An empty list is written "$". Otherwise each line is encoded and wrapped in quotes,
			// so two lines give ('first','second') after encoding.
			return base.BuildStringSTEP(release) + "," + ParserSTEP.StringOptional(mInternalLocation) + "," +
				(mAddressLines.Count == 0 ? "$" : "(" + string.Join(",", mAddressLines.Select(x => "'" + ParserSTEP.Encode(x) + "'")) + ")") + "," +
				ParserSTEP.StringOptional(mPostalBox) + "," + ParserSTEP.StringOptional(mTown) + "," + ParserSTEP.StringOptional(mRegion) + "," +
				ParserSTEP.StringOptional(mPostalCode) + "," + ParserSTEP.StringOptional(mCountry);
		}
		internal override void parseSTEP(string str, ref int pos, ReleaseVersion release, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			base.parseSTEP(str, ref pos, release, len, dictionary);
			mInternalLocation = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			string lines = ParserSTEP.StripField(str, ref pos, len);
			// This mirrors the builder. "$" gives an empty list; otherwise the outer brackets are
			// cut off, the list is split into fields, and each field loses its surrounding quotes
			// before decoding.
			mAddressLines = lines == "$" ? new List<string>() : ParserSTEP.SplitLineFields(lines.Substring(1, lines.Length - 2)).Select(x => ParserSTEP.Decode(x.Substring(1, x.Length - 2))).ToList();
			mPostalBox = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mTown = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mRegion = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mPostalCode = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
			mCountry = ParserSTEP.Decode(ParserSTEP.StripString(str, ref pos, len));
		}
	}
}
