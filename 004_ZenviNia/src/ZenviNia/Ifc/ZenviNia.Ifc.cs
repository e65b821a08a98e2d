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
