// Stand-in for Karamba3D, which is not available here: own code written from its callers.
// Cross-sections. Dimensions are in cm, so areas are in cm² and moments of inertia in cm⁴.
// props holds the section values at fixed places: 1 area, 2 shear area in local y, 3 shear area
// in local z, 4 Iyy (bending about the local y axis, the strong axis of an I), 9 Izz, 13 torsion
// constant; the other places are unused (null). Local z is the height direction.
using System;
using System.Collections.Generic;
using System.Drawing;
using Karamba.Materials;

namespace Karamba.CrossSections
{
    public abstract class CroSec
    {
        protected CroSec(string family, string name, string country, Color color, FemMaterial material)
        {
            this.family = family; this.name = name; this.country = country; this.color = color; this.material = material;
        }
        public string family;
        public string name;
        public string country;
        public Color color;
        /// <summary>The material; a model assembly gives a section without one the default steel.</summary>
        public FemMaterial material;
        public Guid guid { get; } = Guid.NewGuid();
        public double?[] props;
        /// <summary>Ids of the elements the section applies to.</summary>
        public List<string> ElemIds { get; } = new List<string>();
        public void AddElemId(string id) { ElemIds.Add(id); }
        /// <summary>Overall height (cm): depth of a beam section, diameter of a circle, thickness of a shell.</summary>
        public abstract double getHeight();
    }

    public abstract class CroSec_Beam : CroSec
    {
        protected CroSec_Beam(string family, string name, string country, Color color, FemMaterial material)
            : base(family, name, country, color, material) { }
        public double A { get => props[1].Value; set => props[1] = value; }
        public double Ay { get => props[2].Value; set => props[2] = value; }
        public double Az { get => props[3].Value; set => props[3] = value; }
        public double Iyy { get => props[4].Value; set => props[4] = value; }
        public double Izz { get => props[9].Value; set => props[9] = value; }
        public double Ipp { get => props[13].Value; set => props[13] = value; }
        protected void setProps(double a, double ay, double az, double iyy, double izz, double ipp)
        {
            props = new double?[14];
            A = a; Ay = ay; Az = az; Iyy = iyy; Izz = izz; Ipp = ipp;
        }

        /// <summary>A set of rectangles (width b along y, height t along z, centre y, z) summed about their common centroid.</summary>
        protected static void rectangles(double[][] rects, out double area, out double iyy, out double izz)
        {
            area = 0;
            double sy = 0, sz = 0;
            foreach (double[] r in rects)
            {
                double a = r[0] * r[1];
                area += a; sy += a * r[2]; sz += a * r[3];
            }
            double yc = area > 0 ? sy / area : 0, zc = area > 0 ? sz / area : 0;
            iyy = 0; izz = 0;
            foreach (double[] r in rects)
            {
                double a = r[0] * r[1];
                iyy += r[0] * r[1] * r[1] * r[1] / 12 + a * (r[3] - zc) * (r[3] - zc);
                izz += r[1] * r[0] * r[0] * r[0] / 12 + a * (r[2] - yc) * (r[2] - yc);
            }
        }

        /// <summary>Torsion constant of a solid rectangle with sides a and c.</summary>
        protected static double rectangleTorsion(double a, double c)
        {
            double l = Math.Max(a, c), s = Math.Min(a, c);
            if (!(l > 0))
                return 0;
            return l * s * s * s * (1.0 / 3 - 0.21 * s / l * (1 - Math.Pow(s / l, 4) / 12));
        }
    }

    /// <summary>
    /// An I section: upper and lower flanges and a web. The fillet is kept but left out of the
    /// section values.
    /// </summary>
    public class CroSec_I : CroSec_Beam
    {
        /// <param name="reserved1">Passed as 0 by the callers; kept, not used.</param>
        /// <param name="reserved2">Passed as 0 by the callers; kept, not used.</param>
        public CroSec_I(string family, string name, string country, Color color, FemMaterial material, double height, double uf_width, double lf_width, double uf_thick, double lf_thick, double w_thick, double fillet_r, double reserved1, double reserved2)
            : base(family, name, country, color, material)
        {
            _height = height; this.uf_width = uf_width; this.lf_width = lf_width;
            this.uf_thick = uf_thick; this.lf_thick = lf_thick; this.w_thick = w_thick; this.fillet_r = fillet_r;
            this.reserved1 = reserved1; this.reserved2 = reserved2;
            calculateProperties();
        }
        public double _height, uf_width, lf_width, uf_thick, lf_thick, w_thick, fillet_r;
        public double reserved1, reserved2;
        public override double getHeight() => _height;

        /// <summary>Fills props from the dimensions; called once by the constructor.</summary>
        protected virtual void calculateProperties()
        {
            double hw = _height - uf_thick - lf_thick;
            rectangles(new[] {
                new[] { uf_width, uf_thick, 0, _height - uf_thick / 2 },
                new[] { lf_width, lf_thick, 0, lf_thick / 2 },
                new[] { w_thick, hw, 0, lf_thick + hw / 2 } }, out double a, out double iyy, out double izz);
            // Thin-walled open section: the web carries the shear along z, the flanges along y.
            double it = (uf_width * Math.Pow(uf_thick, 3) + lf_width * Math.Pow(lf_thick, 3) + hw * Math.Pow(w_thick, 3)) / 3;
            setProps(a, uf_width * uf_thick + lf_width * lf_thick, hw * w_thick, iyy, izz, it);
        }
    }

    /// <summary>
    /// A box: two flanges and two webs at the outer edges. With a wall thickness of 0 or one that
    /// fills the section, it is a solid rectangle (a trapezoid when the flange widths differ).
    /// </summary>
    public class CroSec_Box : CroSec_I
    {
        /// <param name="fillet_r_inner">Inner corner radius; negative means the outer radius less the web thickness.</param>
        public CroSec_Box(string family, string name, string country, Color color, FemMaterial material, double height, double uf_width, double lf_width, double uf_thick, double lf_thick, double w_thick, double fillet_r, double fillet_r_inner)
            : base(family, name, country, color, material, height, uf_width, lf_width, uf_thick, lf_thick, w_thick, fillet_r, 0, 0)
        {
            this.fillet_r_inner = fillet_r_inner < 0 ? Math.Max(0, fillet_r - w_thick) : fillet_r_inner;
        }
        public double fillet_r_inner;

        bool isSolid => !(uf_thick > 0 && lf_thick > 0 && w_thick > 0) || 2 * w_thick >= Math.Min(uf_width, lf_width) || uf_thick + lf_thick >= _height;

        protected override void calculateProperties()
        {
            double h = _height, bu = uf_width, bl = lf_width;
            if (isSolid)
            {
                // Trapezoid with the upper width on top; a rectangle when both widths are equal.
                double a = h * (bu + bl) / 2;
                double iyy = bu + bl > 0 ? h * h * h * (bu * bu + 4 * bu * bl + bl * bl) / (36 * (bu + bl)) : 0;
                double izz = h * (bu + bl) * (bu * bu + bl * bl) / 48;
                setProps(a, a * 5 / 6, a * 5 / 6, iyy, izz, rectangleTorsion(h, (bu + bl) / 2));
                return;
            }
            double hw = h - uf_thick - lf_thick, bw = Math.Min(bu, bl), yw = bw / 2 - w_thick / 2;
            rectangles(new[] {
                new[] { bu, uf_thick, 0, h - uf_thick / 2 },
                new[] { bl, lf_thick, 0, lf_thick / 2 },
                new[] { w_thick, hw, -yw, lf_thick + hw / 2 },
                new[] { w_thick, hw, yw, lf_thick + hw / 2 } }, out double area, out double i_yy, out double i_zz);
            // Closed thin-walled section (Bredt): It = 4·Am² / ∮ds/t over the wall centre line.
            double bm = bw - w_thick, hm = h - (uf_thick + lf_thick) / 2;
            double it = 4 * bm * bm * hm * hm / (2 * hm / w_thick + bm / uf_thick + bm / lf_thick);
            setProps(area, bu * uf_thick + bl * lf_thick, 2 * hw * w_thick, i_yy, i_zz, it);
        }
    }

    /// <summary>A solid trapezoid: height, upper and lower width.</summary>
    public class CroSec_Trapezoid : CroSec_Box
    {
        public CroSec_Trapezoid(string family, string name, string country, Color color, FemMaterial material, double height, double uf_width, double lf_width)
            : base(family, name, country, color, material, height, uf_width, lf_width, 0, 0, 0, 0, 0) { }
    }

    /// <summary>A round section: solid when the wall thickness is 0 or at least the radius.</summary>
    public class CroSec_Circle : CroSec_Beam
    {
        public CroSec_Circle(string family, string name, string country, Color color, FemMaterial material, double diameter, double thickness)
            : base(family, name, country, color, material)
        {
            mDiameter = diameter; mThickness = thickness;
            double d = diameter, di = thickness > 0 && 2 * thickness < d ? d - 2 * thickness : 0;
            double a = Math.PI / 4 * (d * d - di * di);
            double i = Math.PI / 64 * (Math.Pow(d, 4) - Math.Pow(di, 4));
            // Shear area: 0.9·A for a solid circle, A/2 for a tube.
            double shear = di > 0 ? a / 2 : 0.9 * a;
            setProps(a, shear, shear, i, i, 2 * i);
        }
        readonly double mDiameter, mThickness;
        public override double getHeight() => mDiameter;
        public double getThickness() => mThickness;
    }

    /// <summary>One layer of a shell section: thickness (cm), angle of the layer's material axes (degrees, kept), material.</summary>
    public class CroSec_Shell_ElemData
    {
        public CroSec_Shell_ElemData(double thickness, double angle, FemMaterial material)
        {
            this.thickness = thickness; this.angle = angle; this.material = material;
        }
        public double thickness;
        public double angle;
        public FemMaterial material;
    }

    /// <summary>A layered shell section; its material is that of the first layer.</summary>
    public class CroSec_Shell : CroSec
    {
        public CroSec_Shell(string family, string name, string country, Color color, List<CroSec_Shell_ElemData> layers)
            : base(family, name, country, color, layers.Count > 0 ? layers[0].material : null)
        {
            this.layers = layers;
        }
        public List<CroSec_Shell_ElemData> layers;
        public override double getHeight()
        {
            double h = 0;
            foreach (CroSec_Shell_ElemData l in layers)
                h += l.thickness;
            return h;
        }
    }

    /// <summary>
    /// A spring: props holds six stiffnesses (translations x, y, z in kN/m, rotations about x, y, z
    /// in kNm/rad); null means none. A beam with a spring section is assembled as a spring.
    /// </summary>
    public class CroSec_Spring : CroSec
    {
        public CroSec_Spring(string family, string name, string country, Color color, double?[] stiffness)
            : base(family, name, country, color, null)
        {
            props = stiffness;
        }
        public override double getHeight() => 0;
    }
}
