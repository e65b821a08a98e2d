namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// Which of an element end's six freedoms are released: translations x, y, z and rotations
    /// xx, yy, zz. A release is never changed; a new one is made instead.
    /// </summary>
    public class StructElementRelease
    {
        public readonly bool x, y, z, xx, yy, zz;
        public StructElementRelease(bool x, bool y, bool z, bool xx, bool yy, bool zz)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.xx = xx;
            this.yy = yy;
            this.zz = zz;
        }
        /// <summary>
        /// R for a released freedom and F for a fixed one, in the order x, y, z, xx, yy, zz.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            foreach (bool released in new bool[] { x, y, z, xx, yy, zz })
                s += released ? "R" : "F";
            return s;
        }
    }
}
