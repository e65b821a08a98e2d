// Stand-in for Karamba3D, which is not available here: own code written from its callers.
// Materials (units as the callers use them: E and G in kN/cm², specific weight in kN/m³,
// strengths in kN/cm², thermal expansion in 1/°C) and unit factors.
using System;
using System.Drawing;

namespace Karamba.Materials
{
    public abstract class FemMaterial
    {
        public enum FlowHypothesis { Isotropic, Mises, Tresca }

        protected FemMaterial(string family, string name, Color color)
        {
            this.family = family;
            this.name = name;
            this.color = color;
        }
        public string family;
        public string name;
        public Color color;
        public Guid guid { get; } = Guid.NewGuid();
        /// <summary>Young's modulus in direction i (kN/cm²).</summary>
        public abstract double E(int i);
        /// <summary>Transverse shear modulus in direction i (kN/cm²).</summary>
        public abstract double G3(int i);
        /// <summary>Specific weight (kN/m³).</summary>
        public abstract double gamma();
        /// <summary>Thermal expansion coefficient in direction i (1/°C).</summary>
        public abstract double alphaT(int i);

        /// <summary>The steel a model uses where an element's section has no material.</summary>
        internal static FemMaterial DefaultSteel() =>
            new FemMaterial_Isotrop("Steel", "Steel", 21000, 8076, 8076, 78.5, 23.5, 0, FlowHypothesis.Isotropic, 1.2e-5, Color.Empty);
    }

    /// <summary>A material with the same properties in every direction.</summary>
    public class FemMaterial_Isotrop : FemMaterial
    {
        /// <param name="fc">Compressive strength; 0 means the same as fy.</param>
        public FemMaterial_Isotrop(string family, string name, double E, double G12, double G3, double gamma, double fy, double fc, FlowHypothesis flowHypothesis, double alphaT, Color color)
            : base(family, name, color)
        {
            mE = E; this.G12 = G12; mG3 = G3; mGamma = gamma; this.fy = fy; this.fc = fc == 0 ? fy : fc;
            this.flowHypothesis = flowHypothesis; mAlphaT = alphaT;
        }
        readonly double mE, mG3, mGamma, mAlphaT;
        public double G12 { get; }
        public double fy { get; }
        public double fc { get; }
        public FlowHypothesis flowHypothesis { get; }
        public override double E(int i) => mE;
        public override double G3(int i) => mG3;
        public override double gamma() => mGamma;
        public override double alphaT(int i) => mAlphaT;
    }
}

namespace Karamba.Utilities
{
    public static class Units
    {
        public enum Force { Newton, KiloNewton, Pound }
        public const double FeetToMetre = 0.3048;
        /// <summary>
        /// How many model force units make one newton. Metric models count forces in kN; Pound
        /// stands for the imperial system, whose models count forces in kips (1000 lbf).
        /// </summary>
        public static double getForceUnitFactor(Force unit)
        {
            switch (unit)
            {
                case Force.Newton: return 1;
                case Force.KiloNewton: return 1e-3;
                default: return 1 / (1000 * 4.4482216152605);
            }
        }
    }
}
