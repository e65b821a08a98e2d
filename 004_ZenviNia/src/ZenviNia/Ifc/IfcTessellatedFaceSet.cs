/*
 * Base for tessellated face sets: it holds a coordinate list and a three-valued closed flag,
 * writes and reads them as STEP attributes, and groups edge index pairs by an order-independent
 * key. The closed attribute is only written or parsed for IFC4X3.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Xml;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
   [Serializable]
   public abstract partial class IfcTessellatedFaceSet : IfcTessellatedItem, IfcBooleanOperand
   {
      internal IfcCartesianPointList mCoordinates = null;
      public IfcCartesianPointList Coordinates { get { return mCoordinates; } set { mCoordinates = value; } }

      /// <summary>
      /// Defaults to UNKNOWN. Closed reports false for both FALSE and UNKNOWN, and its setter can
      /// never restore UNKNOWN.
      /// </summary>
      internal IfcLogicalEnum mClosed = IfcLogicalEnum.UNKNOWN;
      public bool Closed { get { return mClosed == IfcLogicalEnum.TRUE; } set { mClosed = value ? IfcLogicalEnum.TRUE : IfcLogicalEnum.FALSE; } }

      protected IfcTessellatedFaceSet() : base () { }
      /// <summary>
      /// The new item takes its database from the point list, so pl must not be null.
      /// </summary>
      protected IfcTessellatedFaceSet(IfcCartesianPointList pl) : base(pl.Database) { Coordinates = pl; }

      protected virtual void WriteStepLineWorker(TextWriter textWriter, ReleaseVersion release)
      {
         // mCoordinates must be set here, because its StepId is read without a null check.
         textWriter.Write(", #" + mCoordinates.StepId);
         if (release == ReleaseVersion.IFC4X3)
            textWriter.Write(mClosed == IfcLogicalEnum.UNKNOWN ? ", $" : ", " + ParserSTEP.BoolToString(Closed));
      }
      protected override string BuildStringSTEP(ReleaseVersion release)
      {
         // Builds the same text the worker writes: for StepId 12 under IFC4X3 with mClosed UNKNOWN
         // it gives ", #12, $", and under other releases just ", #12".
         return ", #" + mCoordinates.StepId + (release == ReleaseVersion.IFC4X3 ? (mClosed == IfcLogicalEnum.UNKNOWN ? ", $" : ", " + ParserSTEP.BoolToString(Closed)) : "");
      }
      internal override void parseSTEP(string s, ref int pos, ReleaseVersion schema, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
      {
         // The dictionary indexer throws if the id is missing, and the as cast yields null if the
         // entry is not a point list.
         mCoordinates = dictionary[ParserSTEP.StripLink(s, ref pos, len)] as IfcCartesianPointList;
         // The closed attribute is read only for IFC4X3, matching the writer, so pos stays
         // aligned.
         if (schema == ReleaseVersion.IFC4X3)
            mClosed = ParserIfc.StripLogical(s, ref pos, len);
      }
      protected override bool DisposeWorker(bool children)
      {
         if (children)
            Coordinates.Dispose(true);
         return base.DisposeWorker(children);
      }
      /// <summary>
      /// Keeps the pair's direction in Start and End, while ToKey ignores direction.
      /// </summary>
      class IndexPairKey
      {
         int mIndex1, mIndex2;
         internal int Start { get { return mIndex1; } private set { mIndex1 = value; } }
         internal int End { get { return mIndex2; } private set { mIndex2 = value; } }
         internal IndexPairKey(int i1, int i2)
         {
            Start = i1;
            End = i2;
         }
         internal string ToKey()
         {
            // Both (7,3) and (3,7) produce "3-7".
            if (Start < End)
               return Start.ToString() + '-' + End.ToString();
            return End.ToString() + '-' + Start.ToString();
         }
      }

      /// <summary>
      /// Each call appends the directed pair under its undirected key, so a list's length counts
      /// how often that edge occurs.
      /// </summary>
      private void populatePointDictionary(int id1, int id2, Dictionary<string, List<IndexPairKey>> dict)
      {
         IndexPairKey mp  = new IndexPairKey(id1,id2);
         string key = mp.ToKey();
         if (dict.TryGetValue(key, out List<IndexPairKey> mpl))
            mpl.Add(mp);
         else
            dict[key] = new List<IndexPairKey>() { mp };
      }
   }
}
