namespace ZenviNia.STEP
{
	/// <summary>Reading and writing of STEP (ISO 10303-21) text; the IFC jobs bring its members.</summary>
	public static partial class ParserSTEP
	{
	}
}
