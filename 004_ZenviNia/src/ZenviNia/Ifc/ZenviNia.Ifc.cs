namespace ZenviNia.Ifc
{
	public enum IfcBearingTypeDisplacementEnum
	{
		/// <summary>
		/// An unset or default value of this enum reads as zero, so NOTDEFINED.
		/// </summary>
		NOTDEFINED = 0,
		FIXED_MOVEMENT = 1,
		GUIDED_LONGITUDINAL = 2,
		GUIDED_TRANSVERSAL = 3,
		FREE_MOVEMENT = 4,
	}
}
namespace ZenviNia.Ifc
{
	/// <summary>Where a member's profile stands against its axis, numbered as the IFC schema numbers them.</summary>
	public enum IfcCardinalPointReference
	{
		BOTLEFT = 1, BOTMID = 2, BOTRIGHT = 3, MIDLEFT = 4, MID = 5, MIDRIGHT = 6, TOPLEFT = 7, TOPMID = 8, TOPRIGHT = 9,
		GEOMETRICCENTROID = 10, BOTTOMINCENTROID = 11, TOPINCENTROID = 12, LEFTINCENTROID = 13, RIGHTINCENTROID = 14,
		SHEARCENTRE = 15, BOTTOMINSHEARCENTRE = 16, TOPINSHEARCENTRE = 17, LEFTINSHEARCENTRE = 18, RIGHTINSHEARCENTRE = 19
	}
	/// <summary>A profile of a member's cross section; the ISM-to-IFC job brings its kinds.</summary>
	public abstract class IfcProfileDef { }
}
