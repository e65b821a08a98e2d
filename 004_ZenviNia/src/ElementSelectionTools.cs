/*
 * Builds clipboard command text from the model's list and stage definitions, and can also hide the
 * Rhino objects of the elements they match; a second routine traces chains of aligned elements and
 * a third prepares an analysis layer. HideMatchingElements parses each definition as a stage or as
 * a list, matches every active-stage element against it, compacts the matched numbers and rebuilds
 * the definition with them. CollectConnectedElements walks outward from one element, first from
 * its end and then from its start. createAnalysisLayer clears the objects on a nested layer and
 * makes that layer current.
 */
using ZenviNia;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.StructLists;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using static ZenviNia.SolviFen.SolviFen;

internal static class ElementSelectionTools
{
    /// <summary>
    /// loadOnly reads each definition as a stage and turns its text into an element list, otherwise
    /// it is read as a list; insertOnly hides matched objects and leaves out objects already
    /// hidden. Always returns Success.
    /// </summary>
    internal static Result HideMatchingElements(StructureAnalysisModel s, bool loadOnly, bool insertOnly)
    {
        AnalysisModelData data = s.mActiveStage;
        List<string> l = FieldKeywords.gwaLists();
        string toClipBoard = "";
        RhinoDoc doc = RhinoDoc.ActiveDoc;
        foreach (string list in l)
        {
            string name = "";
            StructList lst = null;
            StructStage st = null;
            if (loadOnly)
            {
                st = StructStage.Parse(list);
                if (st == null)
                    continue;
                // The stage text becomes an element list with number 0 and an empty name, so the
                // same matching code serves both modes.
                lst = new StructList(0, "", StructListType.ELEMENT, st.mText);
            }
            else
            {
                lst = StructList.Parse(list);
                if (lst == null)
                    continue;
            }
            if (lst.Type == StructListType.ELEMENT)
            {
                lst.ExpandDefinition(s.mActiveStage.mListData);
                lst.ParseSelector();
                // Chooses the test: geometric selection by points when true, otherwise matching by
                // element number when the ids are numeric, or by save key.
                bool bAll = lst.HasRestraintFlags(data.mListData);

                bool bPos = lst.AreIdsNumeric(data.mListData);
                // i holds the last element index; ii runs from 1 through that index inclusive, so
                // slot 0 is never read.
                for (int i = s.mActiveStage.mElement.Last, ii = 1; ii <= i; ii++)
                {
                    StructElem b = data.mElement[ii];
                    // Empty slots and dummy elements are never matched or hidden.
                    if (b == null || b.mbDummy)
                        continue;
                    // An object that is already hidden is skipped before matching, so it is
                    // neither listed nor hidden again.
                    if (insertOnly && doc.Objects.Find(b.Guid).IsHidden)
                        continue;
                    if (bAll)
                    {
                        if (lst.SelectByPoints(b.mSaveKey(), b.getLocalAxes(), StructureModel.Tolerances.dNodeTol) == StructList.CheckResult.Inside)
                        {
                            name += b.mNum.ToString() + " ";
                            if (insertOnly)
                                doc.Objects.Hide(b.Guid, true);
                        }
                    }
                    else
                    {
                        if (bPos)
                        {
                            // The element number is passed as a single token padded with a space
                            // on each side.
                            if (lst.SelectFromTokens(new string[] { " " + b.mNum.ToString() + " " }) == StructList.CheckResult.Inside)
                            {
                                name += b.mNum.ToString() + " ";
                                if (insertOnly)
                                    doc.Objects.Hide(b.Guid, true);
                            }
                        }
                        else
                        {
                            if (lst.SelectFromTokens(b.mSaveKey()) == StructList.CheckResult.Inside)
                            {
                                name += b.mNum.ToString() + " ";
                                if (insertOnly)
                                    Rhino.RhinoDoc.ActiveDoc.Objects.Hide(b.Guid, true);
                            }
                        }
                    }
                }
                // name is a space-separated run of matched numbers, such as "3 4 5 ", which is
                // compacted before it is stored.
                name = StructList.CompactRanges(name);
                if (loadOnly)
                {
                    // The stage keeps its number and name and takes the matched numbers as its
                    // text; colour is empty and the other values are zero or empty.
                    StructStage ss = new StructStage(st.mNumber, st.mName, Color.Empty, name, 0.0, 0, "");
                    toClipBoard += ss.ToString() + ";";
                }
                else
                {
                    // Only definitions of ELEMENT type reach this point, and each one adds a
                    // single entry ending in ";".
                    StructList ss = new StructList(lst.mNumber, lst.mName, StructListType.ELEMENT, name);
                    toClipBoard += ss.ToString() + ";";
                }

                Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
            }
        }
        valleBex.printMessage("Commands have been taken to clipboard \r\n" + toClipBoard);
        // The clipboard is set even when nothing matched, in which case the text is empty.
        Clipboard.SetText(toClipBoard);
        return Rhino.Commands.Result.Success;
    }

    /// <summary>
    /// Returns element numbers in chain order, with elem itself in the middle, or null when elem
    /// has no element. Numbers of elements found running against the walk are appended to the
    /// caller's reversed list.
    /// </summary>
    internal static List<int> CollectConnectedElements(StructureAnalysisModel model, int elem, bool bInternal, ref List<int> reversed)
    {
        List<int> followed = new List<int>();
        StructElem a = model.mActiveStage.mElement[elem];
        if (a == null)
            return null;
        double dEPS = model.mNodalTol;
        Curve c = a.mCurve;
        // The curve is moved into CAD coordinates before its direction and end points are
        // measured.
        c.Transform(mXformToCAD);
        Vector3d v = c.PointAtEnd - c.PointAtStart;
        Point3d p = c.PointAtEnd;
        int num = a.mNum;
        int end = a.mEndRelease[1];
        bool bReverse = false;
        StructElem ch = null;
        followed.Add(elem);
        // Searches from point p along v, excluding element num and passing the release at the end
        // being left; the loop ends when no aligned element is found.
        while ((ch = model.FindAlignedElement(v, p, num, end, true, dEPS, ref bReverse)) != null)
        {
            followed.Add(ch.mNum);
            c = ch.mCurve;
            c.Transform(mXformToCAD);
            // For an element running the other way, the chain continues from its start point and
            // start release.
            if (bReverse)
            {
                reversed.Add(ch.mNum);
                v = c.PointAtEnd - c.PointAtStart;
                p = c.PointAtStart;
                end = ch.mEndRelease[0];
            }
            else
            {
                v = c.PointAtEnd - c.PointAtStart;
                p = c.PointAtEnd;
                end = ch.mEndRelease[1];
            }
            num = ch.mNum;
        }

        // Second pass: starts again from the original element's start point and start release, and
        // inserts each find at the front of the list.
        c = a.mCurve;
        c.Transform(mXformToCAD);
        v = c.PointAtEnd - c.PointAtStart;
        p = c.PointAtStart;
        num = a.mNum;
        end = a.mEndRelease[0];
        ch = null;
        while ((ch = model.FindAlignedElement(v, p, num, end, true, dEPS, ref bReverse)) != null)
        {
            followed.Insert(0, ch.mNum);
            c = ch.mCurve;
            c.Transform(mXformToCAD);
            // In this backward pass an element is added to reversed when it is not reported
            // reversed, the opposite of the forward pass.
            if (bReverse)
            {
                p = c.PointAtStart;
                v = c.PointAtEnd - p;
                end = ch.mEndRelease[0];
            }
            else
            {
                reversed.Add(ch.mNum);
                p = c.PointAtEnd;
                v = p - c.PointAtStart;
                end = ch.mEndRelease[1];
            }
            num = ch.mNum;
        }
        return followed;
    }

    /// <summary>
    /// Returns the index of the layer strName::strLayer, which is nested under the model layer;
    /// findLayer is called on both levels.
    /// </summary>
    private static int createAnalysisLayer(RhinoDoc doc, string strName, string strLayer, bool bDelete)
    {
        Layer lYear = findLayer(doc, StructureAnalysisModel.LayerName + "::" +
                                                    strName, StructureModel.defaultLayer.ModelColour, true);
        Layer l = findLayer(doc, strName + "::" + strLayer, lYear, true);

        RhinoObject[] rhObjs = doc.Objects.FindByLayer(l);
        if (rhObjs != null)
        {
            foreach (RhinoObject rhObj in rhObjs)
            {
                if (rhObj == null)
                    continue;
                // bDelete removes every object on the layer; otherwise only mesh objects are
                // removed.
                if (bDelete)
                    doc.Objects.Delete(rhObj.Id, true);
                else
                {
                    if (rhObj.Geometry is Mesh)
                        doc.Objects.Delete(rhObj.Id, true);
                }
            }
        }
        // Making the layer current sends objects added afterwards to it.
        doc.Layers.SetCurrentLayerIndex(l.Index, true);
        return l.Index;
    }
}
