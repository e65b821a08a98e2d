namespace ZenviNia.Structure
{
	/// <summary>A material's structural values: moduli E and G, Poisson's ratio ν, density ρ, yield stress Fy, thermal expansion α.</summary>
	public class StructMaterial
	{
		public string Name = "";
		public double E, G, ν, ρ, Fy, α;
	}
}
