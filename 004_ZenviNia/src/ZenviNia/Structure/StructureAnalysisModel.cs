/*
 * StructureAnalysisModel adds the Rhino document side of a structural model to StructureModel. It
 * bakes nodes, elements, areas, lines, polylines and grid lines from structureObjects into a
 * RhinoDoc, as the docOptions flags direct. It also selects, shows or hides document objects that
 * match a StructList, gathers the model's contents into typed lists, converts the model into an
 * IFC database, and builds elements from curves. A document object is tied back to a model item
 * through the user string stored under UserStringKey; the first token of that string is parsed by
 * StructElem.Parse or StructNode.Parse. Model collections are 1-based: loops run from 1 to Last
 * and skip null slots. Drawing turns off docChanges tracking and swaps ggBasic.ni, then restores
 * both, and several operations do less when the license status is not Licensed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZenviNia.Ifc;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLists;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure
{
    public partial class StructureAnalysisModel : StructureModel
    {
        /// <summary>
        /// Static names are read from embedded resources when the class is first used.
        /// UserStringKey is the attribute key whose value links a Rhino object to a model node or
        /// element, and every show, hide and select routine below relies on it. LayerName is the
        /// layer that ClearModelLayer looks up.
        /// </summary>
        internal static string ModelKey = EmbeddedResourceLoader.GetResourceString(24547);
        internal static string FileFilter = EmbeddedResourceLoader.GetResourceString(24516);
        internal static string SettingsKey = EmbeddedResourceLoader.GetResourceString(24482);
        internal static string SettingsName = EmbeddedResourceLoader.GetResourceString(24449);
        internal static string UserStringKey = EmbeddedResourceLoader.GetResourceString(24460);
        internal static string LayerName = EmbeddedResourceLoader.GetResourceString(24423);

        /// <summary>
        /// When Information.Title is non-empty, ConvertToIfc uses it as both the IFC project name
        /// and the building name, in place of the resource defaults.
        /// </summary>
        internal ModelInformation Information = new ModelInformation();
        internal bool useDefaults = true;
        internal bool isInitialized;
        internal int modelVersion = 1;

        /// <summary>
        /// ConvertToIfcOptions is passed through ConvertToIfc to every node, element and physical
        /// converter. BeamPrefix and ColumnPrefix become beamFilter and columnFilter at the start
        /// of each conversion. GenerateStructureAnalysis decides whether an analysis model,
        /// analysis nodes, load cases, loads, combinations and list groups are produced, and it
        /// also changes the chosen model view.
        /// </summary>
        public class ConvertToIfcOptions
        {
            internal bool isFlagged;
            public bool IgnoreDummyElements = true;
            public bool VerticalElementsAsColumns = true;
            public bool GenerateStructureAnalysis = true;
            public bool MergeAdjacentCurveElements = true;
            internal string BeamPrefix = "";
            internal string ColumnPrefix = "";
        }

        /// <summary>
        /// StringTable is a name lookup that ignores case and surrounding spaces. Keys are
        /// lowercased, trimmed and passed through ggBasic.ASCII both when stored and when looked
        /// up, so " Steel" and "STEEL" reach the same entry.
        /// </summary>
        internal class StringTable
        {
            /// <summary>
            /// Adding an entry whose normalized key already exists replaces the old value. The
            /// value is trimmed but keeps its case.
            /// </summary>
            internal void AddEntry(string s, string b) { names[ggBasic.ASCII(s.ToLower().Trim())] = b.Trim(); }
            /// <summary>
            /// Translate returns the stored value for the normalized key, or the original argument
            /// exactly as given when there is no entry. For example, Translate(" Foo ") with no
            /// matching entry returns " Foo " with its spaces, not the normalized form.
            /// </summary>
            internal string Translate(string a)
            {
                string key = ggBasic.ASCII(a.ToLower().Trim());
                string val = "";
                if (names.TryGetValue(key, out val))
                    return val;
                return a;
            }
            /// <summary>
            /// The dictionary is keyed by normalized names only; raw names never reach it.
            /// </summary>
            Dictionary<string, string> names = new Dictionary<string, string>();
        }

        /// <summary>
        /// BakeOptions holds baking settings. A null log means no message logging. buffer always
        /// starts as an empty builder, whichever constructor is used.
        /// </summary>
        public class BakeOptions
        {
            public bool PlaceInClipboard;
            private bool comBake;
            internal StringBuilder log;
            public bool ComBake { get { return comBake; } set { comBake = value; } }
            public bool BakeAll = true;
            public bool NewFile = true;
            public string DocumentPath = "";
            public string TemplatePath = "";
            internal StringBuilder buffer = new StringBuilder();

            public BakeOptions() { }
            /// <summary>
            /// log is created only when logMessages is true. Code that writes to log must therefore
            /// check it for null. buffer is recreated here so that this instance owns its own
            /// builder.
            /// </summary>
            internal BakeOptions(bool comBake, bool newFile, bool logMessages, bool bakeAll) : this()
            {
                ComBake = comBake;
                if (logMessages)
                    log = new StringBuilder();
                NewFile = newFile;
                BakeAll = bakeAll;
                buffer = new StringBuilder();
            }
            /// <summary>
            /// The copy constructor copies the flags and both paths but none of the accumulated
            /// text. It gives log a fresh empty builder only when the source had one, and always
            /// gives buffer a new one. The source and the copy therefore never share a
            /// StringBuilder.
            /// </summary>
            public BakeOptions(BakeOptions options)
            {
                ComBake = options.ComBake;
                PlaceInClipboard = options.PlaceInClipboard;
                NewFile = options.NewFile;
                BakeAll = options.BakeAll;
                if (options.log != null)
                    log = new StringBuilder();
                buffer = new StringBuilder();
                DocumentPath = options.DocumentPath;
                TemplatePath = options.TemplatePath;
            }
        }

        internal enum ModelStage
        {
            Initial = 0,
            Intermediate = 1,
            Final = 2,
        }

        /// <summary>
        /// The tolerance comes from the active document's ModelAbsoluteTolerance, or falls back to
        /// 0.001 when no document is open.
        /// </summary>
        internal StructureAnalysisModel() : this(RhinoDoc.ActiveDoc == null ? 0.001 : RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) { }
        /// <summary>
        /// The copy starts with the source's point tolerance, then replaces structureObjects with a
        /// new AnalysisModelData. That data is built from the source's data and owned by this
        /// model.
        /// </summary>
        internal StructureAnalysisModel(StructureAnalysisModel m) : this(m.structureObjects.pointTol)
        {
            structureObjects = new AnalysisModelData(this, m.structureObjects);
        }

        /// <summary>
        /// If the base constructor has already set docOptions, pointTolerance is copied from it
        /// first, and only then is docOptions replaced with a new StructDocOptions. Reversing the
        /// two steps would read the tolerance from the new default options instead.
        /// </summary>
        internal StructureAnalysisModel(double tolerance) : base(tolerance)
        {
            if (docOptions != null)
                pointTolerance = docOptions.pointTol;
            docOptions = new StructDocOptions();
        }

        /// <summary>
        /// Clearing fetches the model layer by LayerName, resets structureObjects with the force
        /// flag, and clears LayerSet.changedFromCOM. A null doc skips the layer step and a null
        /// structureObjects skips the reset. The method always returns 0.
        /// </summary>
        internal int ClearModelLayer(RhinoDoc doc, bool force)
        {
            if (doc != null)
                LayerSet.getLayer(doc, LayerName, false);
            if (structureObjects != null)
                structureObjects.reset(force);
            LayerSet.changedFromCOM = false;
            return 0;
        }

        /// <summary>
        /// The whole model is baked first. Each category is then drawn only when its collection is
        /// non-empty and its docOptions flag is set. ggBasic.ni is forced to niDOT while drawing
        /// and restored at the end. docChanges is switched off so the document edits made here are
        /// not tracked, and it is switched back on only if it was enabled on entry.
        /// </summary>
        internal Result DrawModel(RhinoDoc doc)
        {
            NumberFormatInfo tmpNI = ggBasic.ni;
            ggBasic.ni = ggBasic.niDOT;
            bool enable = false;
            if (GGRhinoUtil.Instance.docChanges.isEnabled)
            {
                enable = true;
                GGRhinoUtil.Instance.docChanges.disable();
            }
            LayerSet.bakeModel(doc, this, true, false);
            // Nodes are drawn when the node count plus the dummy-node count is positive, so dummy
            // nodes alone are enough to call DrawNodes.
            if (docOptions.optDrawNodes && structureObjects.nodes.Last + structureObjects.dummyNodes.Last > 0)
            {
                DrawNodes(doc);
                doc?.Views.Redraw();
            }
            if (structureObjects.structElements.Last > 0)
            {
                // For centerlines on property layers, CreateLayers runs first so that one layer
                // per list exists. The elements are baked next, and AssignLayerParents then moves
                // the property layers under those list layers. The parent layers have to exist
                // before the re-parenting step.
                if (docOptions.optDrawCL)
                {
                    if (docOptions.optDrawCLon3dLayer)
                        CreateLayers(doc);
                    DrawElements(doc, docOptions.optDraw2DCL, docOptions.optDrawCLon3dLayer);
                    if (docOptions.optDrawCLon3dLayer)
                        AssignLayerParents(doc);
                    doc?.Views.Redraw();
                }
                // 3D extrusions follow the same order as above: create the list layers, extrude,
                // then re-parent the property layers. This happens independently of the centerline
                // options.
                if (docOptions.optDraw3D)
                {
                    CreateLayers(doc);
                    DrawExtrusions(doc);
                    AssignLayerParents(doc);
                    doc?.Views.Redraw();
                }
            }
            if (structureObjects.beams.Last > 0 && docOptions.optDrawLines)
                DrawLines(doc);
            if (structureObjects.areas.Last > 0 && docOptions.optDrawArea)
                DrawAreas(doc);
            if (structureObjects.polyLines.Last > 0)
                DrawPolyLines(doc);
            if (structureObjects.gridlines.Last > 0)
                DrawGridLines(doc);
            // tmpNI is restored only after every draw call, so all text written while drawing uses
            // niDOT.
            if (enable)
                GGRhinoUtil.Instance.docChanges.enable(true);
            ggBasic.ni = tmpNI;
            return Result.Success;
        }

        /// <summary>
        /// Without a license, nodes are baked in index order without the usage filter and the loop
        /// stops once the limit is passed. With a license, all nodes are drawn when both dummy and
        /// unused drawing are on; otherwise each node is classified by the elements and connectors
        /// that reference it. The method always returns true.
        /// </summary>
        internal bool DrawNodes(RhinoDoc doc)
        {
            int endI = structureObjects.nodes.Last;
            string message = "";
            Licensing.LicenseStatus status = Licensing.LicenseManager.checkStatus(ref message);
            if (status != Licensing.LicenseStatus.Licensed)
            {
                int count = 0;
                // count is increased before it is compared with the limit, so 151 nodes are baked
                // before the message is printed and the method returns.
                int limit = 150;
                for (int i = 1; i <= endI; i++)
                {
                    StructNode n = structureObjects.nodes[i];
                    if (n != null)
                    {
                        n.bake(doc);
                        count++;
                        if (count > limit)
                        {
                            ggBasic.printMessage(EmbeddedResourceLoader.GetResourceString(32165) + limit.ToString() + EmbeddedResourceLoader.GetResourceString(32138));
                            return true;
                        }
                    }
                }
                return true;
            }
            if (docOptions.optDrawDummyNodes && docOptions.optDrawUnused)
            {
                for (int i = 1; i <= endI; i++)
                {
                    StructNode n = structureObjects.nodes[i];
                    if (n != null)
                        n.bake(doc);
                }
                return true;
            }
            int numElems = structureObjects.structElements.Last;
            // Both arrays are indexed directly by node number and have length endI+1, so index
            // endI is valid. The final loop never reads slot 0.
            bool[] used = new bool[endI + 1];
            bool[] dummy = new bool[endI + 1];
            for (int i = 1; i <= numElems; i++)
            {
                StructElem sd = structureObjects.structElements[i];
                if (sd == null)
                    continue;
                // Nodes of a dummy element are marked in dummy only when dummy nodes are hidden;
                // when optDrawDummyNodes is on, they count as used.
                bool[] flags = sd.isDummy && !docOptions.optDrawDummyNodes ? dummy : used;
                for (int j = sd.nodes.GetUpperBound(0), k = 0; k <= j; k++)
                {
                    int nodeIndex = sd.nodes[k];
                    // Node indices outside 0..endI are ignored, so an element pointing at a
                    // removed or out-of-range node does not throw.
                    if (nodeIndex <= endI && nodeIndex >= 0)
                        flags[nodeIndex] = true;
                }
            }
            // Connector start and end nodes are always marked as used, whatever the dummy status
            // of the elements that touch them.
            int numConnectors = structureObjects.connectors.Count;
            for (int i = 0; i < numConnectors; i++)
            {
                Connector c = structureObjects.connectors[i];
                if (c != null)
                {
                    int nodeIndex = c.endNode;
                    if (nodeIndex >= 0 && nodeIndex <= endI)
                        used[nodeIndex] = true;
                    nodeIndex = c.startNode;
                    if (nodeIndex >= 0 && nodeIndex <= endI)
                        used[nodeIndex] = true;
                }
            }
            bool drawUnused = docOptions.optDrawUnused;
            bool drawDummy = docOptions.optDrawDummyNodes;
            for (int i = 1; i <= endI; i++)
            {
                StructNode n = structureObjects.nodes[i];
                // A node is baked if it is used, or if it is a dummy node and dummy drawing is on,
                // or if it is not a dummy node and unused drawing is on. Example: with
                // optDrawUnused true and optDrawDummyNodes false, a node referenced only by a
                // dummy element is skipped, while a node referenced by nothing is drawn. A node
                // shared by a dummy element and a normal element counts as used.
                if (n != null && (used[i] || (drawDummy && dummy[i]) || (!dummy[i] && drawUnused)))
                    n.bake(doc);
            }
            return true;
        }

        /// <summary>
        /// Each element is baked either on the 3D layer of its section property or on the
        /// centerline sublayer. When the property slot is null, layer index 0 is passed. doc is
        /// dereferenced for the final Redraw without a null check.
        /// </summary>
        internal bool DrawElements(RhinoDoc doc, bool draw2D, bool onPropertyLayers)
        {
            int ends = structureObjects.structElements.Last;
            int limit = 150;
            bool licensed = Licensing.LicenseManager.getStatus() == Licensing.LicenseStatus.Licensed;
            int count = 0;
            for (int i = 1; i <= ends; i++)
            {
                StructElem sd = structureObjects.structElements[i];
                if (sd == null)
                    continue;
                if (onPropertyLayers)
                {
                    // propertyIndex is used directly as an index into the properties collection.
                    StructPropSec s = structureObjects.properties[sd.propertyIndex];
                    int iLayer = 0;
                    if (s != null)
                        iLayer = s.get3DLayer(doc);
                    sd.bake(doc, iLayer);
                }
                else
                    sd.bake(doc, LayerSet.sublayerCL.LayerIndex);
                // Only unlicensed runs count elements. After the 151st element is baked the method
                // returns false and skips the redraw.
                if (!licensed)
                {
                    count++;
                    if (count > limit)
                        return false;
                }
            }
            doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// createBreps is called on each non-null beam line. doc must be non-null here because the
        /// redraw is not null-conditional.
        /// </summary>
        internal bool DrawLines(RhinoDoc doc)
        {
            int endI = structureObjects.beams.Last;
            for (int i = 1; i <= endI; i++)
            {
                StructLine sd = structureObjects.beams[i];
                sd?.createBreps(doc);
            }
            doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// Every non-null polyline is baked onto the polylines sublayer, after which the views are
        /// redrawn.
        /// </summary>
        internal bool DrawPolyLines(RhinoDoc doc)
        {
            int endI = structureObjects.polyLines.Last;
            for (int i = 1; i <= endI; i++)
            {
                StructPolyLine spl = structureObjects.polyLines[i];
                spl?.baking(doc, LayerSet.polylines.LayerIndex);
            }
            doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// Each grid line's geometry is created, and a named construction plane per grid line is
        /// kept in step with its current curve.
        /// </summary>
        internal bool DrawGridLines(RhinoDoc doc)
        {
            int endI = structureObjects.gridlines.Last;
            for (int i = 1; i <= endI; i++)
            {
                StructGridLine sg = structureObjects.gridlines[i];
                if (sg == null)
                    continue;
                sg.create(doc);
                Curve c = sg.getCurve(true);
                if (c != null)
                {
                    Point3d origin = c.PointAtStart;
                    // The plane is built from three points: the start of the curve, a point one
                    // tangent length along the start tangent, and a point one unit up in world Z.
                    // This gives a plane that contains the grid line and rises vertically from it.
                    Plane plane = new Plane(origin, origin + c.TangentAt(c.Domain.Min), origin + new Vector3d(0, 0, 1));
                    string name = EmbeddedResourceLoader.GetResourceString(32040) + sg.Label;
                    // The name is a resource prefix followed by the label. When a plane with that
                    // name already exists, its Plane is overwritten, so redrawing does not pile up
                    // duplicates.
                    int index = doc.NamedConstructionPlanes.Find(name);
                    if (index < 0)
                        doc.NamedConstructionPlanes.Add(EmbeddedResourceLoader.GetResourceString(32040) + sg.Label, plane);
                    else
                        doc.NamedConstructionPlanes[index].Plane = plane;
                }
            }
            doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// Each area is baked. It is also extruded when both the 3D option and the area-extrusion
        /// option are set.
        /// </summary>
        internal bool DrawAreas(RhinoDoc doc)
        {
            int endI = structureObjects.areas.Last;
            for (int i = 1; i <= endI; i++)
            {
                StructArea sd = structureObjects.areas[i];
                if (sd == null)
                    continue;
                sd.bake(doc);
                if (docOptions.optDraw3D && docOptions.optExtrudeArea)
                    sd.extrude(doc);
            }
            doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// Element extrusion runs only under a license, and 2D elements are extruded only when
        /// optExtrude2d is set. Contour sublayers and the redraw run whatever the license status.
        /// </summary>
        internal bool DrawExtrusions(RhinoDoc doc)
        {
            if (Licensing.LicenseManager.getStatus() == Licensing.LicenseStatus.Licensed)
            {
                int ends = structureObjects.structElements.Last;
                for (int i = 1; i <= ends; i++)
                {
                    StructElem sd = structureObjects.structElements[i];
                    if (sd != null)
                    {
                        if (sd.is2D())
                        {
                            if (docOptions.optExtrude2d)
                                sd.extrude(doc);
                        }
                        else
                            i = sd.extrude(doc);
                    }
                }
            }
            if (docOptions.optContourLayers)
                ZenviNia.GGRhino.GGRhino.contourSubLayers(doc, LayerSet.sublayerElements, true, 0, 1);
            doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// For every list whose display name contains the resource marker, a layer named with the
        /// marker removed is looked up under the elements sublayer. Names without the marker yield
        /// an empty string and get no layer.
        /// </summary>
        internal bool CreateLayers(RhinoDoc doc)
        {
            int endI = structureObjects.structLists.Last;
            for (int k = 1; k <= endI; k++)
            {
                StructList sl = structureObjects.structLists[k];
                if (sl != null)
                {
                    string str = sl.GetDisplayName();
                    str = removePropName(str);
                    if (!string.IsNullOrEmpty(str))
                        ZenviNia.GGRhino.GGRhino.findLayer(doc, str, LayerSet.sublayerElements, true);
                }
            }
            return true;
        }

        /// <summary>
        /// The first match of the marker is found ignoring case, and five characters starting at
        /// the match are cut out. Example: with a 12-character s and a match at index 3, the result
        /// is s[0..3) joined to s[8..12). When there is no match the result is an empty string,
        /// which callers treat as "skip".
        /// </summary>
        private string removePropName(string s)
        {
            int ind = s.IndexOf(EmbeddedResourceLoader.GetResourceString(32486), StringComparison.InvariantCultureIgnoreCase);
            if (ind >= 0)
                return s.Substring(0, ind) + s.Substring(ind + 5, s.Length - ind - 5);
            return "";
        }

        /// <summary>
        /// For each list with a layer, its expanded definition is split into tokens. A token that
        /// starts with the resource prefix character and continues with a number names a section
        /// property, and that property's 3D layer is made a child of the list's layer.
        /// </summary>
        internal bool AssignLayerParents(RhinoDoc doc)
        {
            int endI = structureObjects.structLists.Last;
            for (int k = 1; k <= endI; k++)
            {
                StructList sl = structureObjects.structLists[k];
                if (sl != null)
                {
                    string str = sl.GetDisplayName();
                    str = removePropName(str);
                    if (!string.IsNullOrEmpty(str))
                    {
                        string[] conts = StructList.SplitTokens(sl.GetExpandedDefinition(structureObjects.structLists));

                        Layer l = ZenviNia.GGRhino.GGRhino.findLayer(doc, str, LayerSet.sublayerElements, true);
                        foreach (string s in conts)
                        {
                            if (s.Length >= 1 && s.Substring(0, 1) == EmbeddedResourceLoader.GetResourceString(17854))
                            {
                                // The text after the prefix must be an integer, or int.Parse
                                // throws. Only the upper bound is checked against properties.Last.
                                int ind = int.Parse(s.Substring(1));
                                if (ind <= structureObjects.properties.Last)
                                {
                                    StructPropSec p = structureObjects.properties[ind];
                                    if (p != null)
                                    {
                                        int iLayer = p.get3DLayer(doc);
                                        if (iLayer >= 0)
                                        {
                                            Layer cl = doc.Layers[iLayer];
                                            // The layer is re-parented by writing the list layer's
                                            // Id into a copy and committing it with Layers.Modify,
                                            // with the quiet flag set.
                                            cl.ParentLayerId = l.Id;
                                            doc.Layers.Modify(cl, iLayer, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// This method searches beams, except the one whose Index equals skipStructType, that start
        /// or end at node supIndex and whose transformed axis point lies within dNodeTol of pt. It
        /// picks the one whose direction best matches v within 45 degrees and returns null when
        /// none qualifies. startEnd is written only when a candidate is accepted; it is true when
        /// the match was at the element's end, and such an element is flipped before it is
        /// returned.
        /// </summary>
        internal StructElem FindAlignedElement(Vector3d v, Point3d pt, int skipStructType, int supIndex, bool isBeamA, double tolAngle, ref bool startEnd)
        {
            StructElem oe = null;
            // The starting threshold is 45 degrees in radians, so only candidates strictly closer
            // than that can be chosen.
            double smallestAngle = ggBasic.DEGREES_TO_RADIANS * 45;
            double tol = 0.00001;

            // v is made a unit vector so that its dot product with a unit tangent is the cosine of
            // the angle between them.
            v.Unitize();
            int endI = structureObjects.structElements.Last;
            for (int i = 1; i <= endI; i++)
            {
                StructElem sd = structureObjects.structElements[i];
                if (sd != null && sd.isBeam() && sd.Index != skipStructType)
                {
                    if (sd.nodes[0] == supIndex)
                    {
                        Curve c = sd.AxisCurve;
                        c.Transform(ZenviNia.GGRhino.GGRhino.mXformToCAD);
                        if (c.PointAtStart.DistanceTo(pt) < docOptions.dNodeTol)
                        {
                            Vector3d tan = c.TangentAtStart;
                            tan.Unitize();
                            Vector3d temp = tan - v;
                            // A difference vector within 1e-5 counts as exact alignment and sets
                            // the angle to 0, so no later candidate at a start can beat it (a < 0
                            // is never true). An exact match at an end can still replace it,
                            // because that branch assigns unconditionally.
                            if (temp.IsTiny(tol))
                            {
                                smallestAngle = 0;
                                startEnd = false;
                                oe = sd;
                                continue;
                            }
                            // Example: with v=(1,0,0) and tan=(0.8,0.6,0), acos(0.8) is about
                            // 0.6435 rad, roughly 36.9 degrees. That is under 45 degrees, so the
                            // element is taken unless a closer one appears.
                            double a = Math.Acos(v * tan);
                            if (a < smallestAngle)
                            {
                                smallestAngle = a;
                                startEnd = false;
                                oe = sd;
                            }
                        }
                    }
                    if (sd.nodes[1] == supIndex)
                    {
                        Curve c = sd.AxisCurve;
                        c.Transform(ZenviNia.GGRhino.GGRhino.mXformToCAD);
                        if (c.PointAtEnd.DistanceTo(pt) < docOptions.dNodeTol)
                        {
                            // At the end node, the direction is the chord from the start point to
                            // the end point rather than a tangent of the curve.
                            Vector3d tan = c.PointAtEnd - c.PointAtStart;
                            tan.Unitize();
                            if ((tan - v).IsTiny(tol))
                            {
                                smallestAngle = 0;
                                startEnd = true;
                                oe = sd;
                            }
                            else
                            {
                                // Both vectors are already unit length, so dividing by their
                                // lengths still yields the cosine and leaves the result unchanged.
                                double a = Math.Acos(Vector3d.Multiply(v, tan) / v.Length / tan.Length);
                                if (a < smallestAngle)
                                {
                                    smallestAngle = a;
                                    startEnd = true;
                                    oe = sd;
                                }
                            }
                        }
                    }
                }
            }
            // The non-short-circuit & evaluates both sides. The flip happens only when an element
            // was chosen and its match was at its end.
            if (oe != null & startEnd)
                oe.flipElem();
            return oe;
        }

        /// <summary>
        /// Every non-light, non-grip object whose user string parses as an element or a node is
        /// shown. For elements, the model's stored object for that index is shown too. The method
        /// always returns true.
        /// </summary>
        internal bool ShowModelObjects(RhinoDoc doc)
        {
            ObjectEnumeratorSettings oe = new ObjectEnumeratorSettings();
            oe.IncludeLights = false;
            oe.IncludeGrips = false;
            string l = "";
            foreach (RhinoObject o in doc.Objects.GetObjectList(oe))
            {
                l = o.Attributes.GetUserString(UserStringKey);
                if (l != null)
                {
                    // Only the first token before the separator characters identifies the model
                    // item; the rest of the user string is ignored here.
                    string first = l.Split(EmbeddedResourceLoader.GetResourceString(17744).ToCharArray())[0];
                    StructElem sd = StructElem.Parse(first, this);
                    if (sd != null)
                    {
                        doc.Objects.Show(o, true);
                        StructElem a = structureObjects.structElements[sd.Index];
                        if (a != null)
                            doc.Objects.Show(a.ObjectId, true);
                    }
                    else if (StructNode.Parse(this, first) != null)
                        doc.Objects.Show(o, true);
                }
            }
            return true;
        }

        /// <summary>
        /// Two result caches are built, one for nodes and one for elements; the one matching the
        /// list's type is built from the list and the other starts empty. The branch then depends
        /// on whether the list holds numeric ids, has restraint flags (matched by point geometry),
        /// or is matched by tokens. In select mode matching objects are selected. Otherwise
        /// matching objects are shown, others hidden, and the visibility is then carried over to
        /// related nodes or elements. The method always returns true.
        /// </summary>
        internal bool SelectModelObjects(StructList structList, RhinoDoc doc, bool select, bool showIsolated, StructList.StructListCollection lists)
        {
            int count;
            double tol = docOptions.pointTol;
            int numNodes = structureObjects.nodes.Last;
            int numElems = structureObjects.structElements.Last;
            StructList.StructListResultCache inNode, inStructElem;
            if (structList.Type == StructListType.NODE)
            {
                inNode = new StructList.StructListResultCache(structList, numNodes);
                inStructElem = new StructList.StructListResultCache(null, numElems);
                // count is the highest index for the list's own type and bounds the scans over
                // model nodes or elements below.
                count = numNodes;
            }
            else
            {
                inNode = new StructList.StructListResultCache(null, numNodes);
                inStructElem = new StructList.StructListResultCache(structList, numElems);
                count = numElems;
            }
            StructList.CheckResult vs = StructList.CheckResult.No;
            string name = structList.ExpandDefinition(lists);
            StructListType type = structList.Type;
            string quote = EmbeddedResourceLoader.GetResourceString(18158);
            char[] wordSep = EmbeddedResourceLoader.GetResourceString(17676).ToCharArray();
            string l = "";
            ObjectEnumeratorSettings oe = new ObjectEnumeratorSettings
            {
                IncludeLights = false,
                IncludeGrips = false
            };
            // Unless isolated objects are to be shown, hidden objects are left out of every
            // enumeration, so they are neither selected nor hidden again.
            if (!showIsolated)
                oe.HiddenObjects = false;
            // In the numeric path, every listed id is passed to the cache's Resize before any
            // GetResult lookup on that cache.
            if (structList.AreIdsNumeric(structureObjects.structLists))
            {
                string[] containS = StructList.SplitTokens(name);
                int comtainSMax = containS.GetUpperBound(0);
                if (type == StructListType.NODE)
                {
                    for (int i = 0; i <= comtainSMax; i++)
                    {
                        // Each token has to parse as an integer here; AreIdsNumeric has already
                        // decided that the list is of this form.
                        int containIndexNode = int.Parse(containS[i]);
                        inNode.Resize(containIndexNode);
                    }
                    if (doc != null)
                    {
                        foreach (RhinoObject o2 in doc.Objects.GetObjectList(oe))
                        {
                            l = o2.Attributes.GetUserString(UserStringKey);
                            if (l != null)
                            {
                                l = l.Split(wordSep)[0];
                                vs = StructList.CheckResult.No;
                                StructNode sn = StructNode.Parse(this, l);
                                if (sn != null)
                                {
                                    vs = inNode.GetResult(sn.Index, new string[] { quote + sn.Index.ToString() + quote });
                                    if (vs == StructList.CheckResult.Yes)
                                    {
                                        if (select)
                                            o2.Select(true);
                                        else
                                            doc.Objects.Show(o2, true);
                                    }
                                    else if (!select)
                                        doc.Objects.Hide(o2, true);
                                }
                            }
                        }
                    }
                    // In show mode, an element object stays visible when any one of its nodes is
                    // in the node result. Otherwise it is hidden together with the model's stored
                    // object for that element.
                    if (!select && doc != null)
                    {
                        foreach (RhinoObject o in doc.Objects.GetObjectList(oe))
                        {
                            l = o.Attributes.GetUserString(UserStringKey);
                            if (l != null)
                            {
                                l = l.Split(wordSep)[0];
                                StructElem sd = StructElem.Parse(l, this);
                                vs = StructList.CheckResult.No;
                                if (sd != null)
                                {
                                    // The parsed element is replaced by the model's element at the
                                    // same index when one exists, so its nodes and ObjectId come
                                    // from the model rather than from the parsed string.
                                    StructElem a = structureObjects.structElements[sd.Index];
                                    if (a != null)
                                        sd = a;
                                    if (sd.nodes != null)
                                    {
                                        int sdNmax = sd.nodes.GetUpperBound(0);
                                        for (int sij = 0; sij <= sdNmax; sij++)
                                        {
                                            int sIndex = sd.nodes[sij];
                                            if (inNode.GetResult(sIndex, null) == StructList.CheckResult.Yes)
                                            {
                                                vs = StructList.CheckResult.Yes;
                                                doc.Objects.Show(o, true);
                                                if (sd.ObjectId != Guid.Empty)
                                                    doc.Objects.Show(sd.ObjectId, true);
                                                break;
                                            }
                                        }
                                        if (vs != StructList.CheckResult.Yes)
                                        {
                                            doc.Objects.Hide(o, true);
                                            doc.Objects.Hide(sd.ObjectId, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (type == StructListType.ELEMENT)
                {
                    for (int i = 0; i <= comtainSMax; i++)
                    {
                        int containIndexElement = int.Parse(containS[i]);
                        inStructElem.Resize(containIndexElement);
                    }
                    foreach (RhinoObject o in doc.Objects.GetObjectList(oe))
                    {
                        l = o.Attributes.GetUserString(UserStringKey);
                        if (l != null)
                        {
                            l = l.Split(wordSep)[0];
                            StructElem sd = StructElem.Parse(l, this);
                            if (sd != null)
                            {
                                StructElem a = structureObjects.structElements[sd.Index];
                                if (a != null)
                                    sd = a;
                                vs = inStructElem.GetResult(sd.Index, new string[] { quote + sd.Index.ToString() + quote });
                                if (vs == StructList.CheckResult.Yes)
                                {
                                    // The nodes of each matching element are fed into inNode so
                                    // that showNodesOfSelectedElements later shows those nodes as
                                    // well.
                                    for (int j = sd.nodes.GetUpperBound(0), asj = 0; asj <= j; asj++)
                                    {
                                        int sdnode = sd.nodes[asj];
                                        inNode.Resize(sdnode);
                                    }
                                    if (select)
                                        o.Select(true);
                                    else
                                    {
                                        doc.Objects.Show(o, true);
                                        doc.Objects.Show(sd.ObjectId, true);
                                    }
                                }
                                else if (!select)
                                {
                                    doc.Objects.Hide(o, true);
                                    doc.Objects.Hide(sd.ObjectId, true);
                                }
                            }
                        }
                    }
                    if (!select)
                        showNodesOfSelectedElements(doc, oe, inNode, wordSep);
                }
            }
            else
            {
                // ParseSelector must run before HasRestraintFlags and the SelectBy calls, which
                // use its result.
                structList.ParseSelector();
                if (structList.HasRestraintFlags(structureObjects.structLists))
                {
                    if (type == StructListType.NODE)
                    {
                        for (int i = 1; i <= count; i++)
                        {
                            StructNode sn = structureObjects.nodes[i];
                            // The first pass tests each model node by its point at pointTol, and
                            // the matching indices are fed into inNode.
                            if (sn != null && structList.SelectByPoints(new string[] { quote + i.ToString() + quote }, new List<Point3d>() { sn.Point }, tol) == StructList.CheckResult.Yes)
                                inNode.Resize(i);
                        }
                        foreach (RhinoObject o in doc.Objects.GetObjectList(oe))
                        {
                            l = o.Attributes.GetUserString(UserStringKey);
                            if (l != null)
                            {
                                l = l.Split(wordSep)[0];
                                vs = StructList.CheckResult.No;
                                StructNode sn = StructNode.Parse(this, l);
                                if (sn != null)
                                {
                                    PointObject po = o as PointObject;
                                    // For a point object, the cached result counts only when the
                                    // drawn point lies within dNodeTol of the model node at that
                                    // index. Example: a point moved 1.0 away with dNodeTol 0.01
                                    // falls through to the geometric test on the parsed node's own
                                    // point.
                                    if (sn.Index > 0 && sn.Index <= count)
                                    {
                                        if (po == null)
                                            vs = inNode.GetResult(sn.Index, null);
                                        else
                                        {
                                            Point3d location = po.PointGeometry.Location;
                                            if (location.DistanceTo(structureObjects.nodes[sn.Index].Point) < docOptions.dNodeTol)
                                                vs = inNode.GetResult(sn.Index, null);
                                        }
                                    }
                                    if (vs == StructList.CheckResult.No)
                                    {
                                        Point3d tmp = sn.Point;
                                        vs = structList.SelectByPoints(new string[] { quote + sn.Index.ToString() + quote }, new List<Point3d>() { tmp }, docOptions.dNodeTol);
                                    }
                                    if (vs == StructList.CheckResult.Yes)
                                    {
                                        if (select)
                                            o.Select(true);
                                        else
                                            doc.Objects.Show(o, true);
                                    }
                                    else if (!select)
                                        doc.Objects.Hide(o, true);
                                }
                            }
                        }
                        if (!select)
                            showElementsOfSelectedNodes(doc, oe, inNode, wordSep);
                    }
                    else if (type == StructListType.ELEMENT)
                    {
                        // Elements are tested with their id tokens and all their points at
                        // pointTol; matching element indices are fed into inStructElem.
                        for (int i = 1; i <= count; i++)
                        {
                            StructElem sd = structureObjects.structElements[i];
                            if (sd != null && structList.SelectByPoints(sd.getIdTokens(), sd.getPoints(), tol) == StructList.CheckResult.Yes)
                                inStructElem.Resize(sd.Index);
                        }
                        foreach (RhinoObject o in doc.Objects.GetObjectList(oe))
                        {
                            l = o.Attributes.GetUserString(UserStringKey);
                            if (l != null)
                            {
                                l = l.Split(wordSep)[0];
                                vs = StructList.CheckResult.No;
                                StructElem sd = StructElem.Parse(l, this);
                                if (sd != null)
                                {
                                    StructElem a = structureObjects.structElements[sd.Index];
                                    if (a != null)
                                        sd = a;
                                    vs = inStructElem.GetResult(sd.Index, null);
                                    if (vs == StructList.CheckResult.Yes)
                                    {
                                        for (int i = sd.nodes.GetUpperBound(0), ids = 0; ids <= i; ids++)
                                            inNode.Resize(sd.nodes[ids]);
                                        if (select)
                                            o.Select(true);
                                        else
                                        {
                                            doc.Objects.Show(o, true);
                                            doc.Objects.Show(sd.ObjectId, true);
                                        }
                                    }
                                    else if (!select)
                                    {
                                        doc.Objects.Hide(o, true);
                                        doc.Objects.Hide(sd.ObjectId, true);
                                    }
                                }
                            }
                        }
                        if (!select)
                            showNodesOfSelectedElements(doc, oe, inNode, wordSep);
                    }
                }
                else if (type == StructListType.NODE)
                {
                    // In the token path, a node matches when the list accepts a token made of its
                    // index in quotes. Objects with empty user strings are skipped.
                    for (int i = 1; i <= count; i++)
                    {
                        if (structureObjects.nodes[i] != null && structList.SelectFromTokens(new string[] { quote + i.ToString() + quote }) == StructList.CheckResult.Yes)
                            inNode.Resize(i);
                    }
                    foreach (RhinoObject o in doc.Objects.GetObjectList(oe))
                    {
                        l = o.Attributes.GetUserString(UserStringKey);
                        if (!string.IsNullOrEmpty(l))
                        {
                            l = l.Split(wordSep)[0];
                            vs = StructList.CheckResult.No;
                            StructNode sn = StructNode.Parse(this, l);
                            if (sn != null)
                            {
                                vs = inNode.GetResult(sn.Index, new string[] { quote + sn.Index.ToString() + quote });
                                if (vs == StructList.CheckResult.Yes)
                                {
                                    if (select)
                                        o.Select(true);
                                    else
                                        doc.Objects.Show(o, true);
                                }
                                else if (!select)
                                    doc.Objects.Hide(o, true);
                            }
                        }
                    }
                    if (!select)
                        showElementsOfSelectedNodes(doc, oe, inNode, wordSep);
                }
                else if (type == StructListType.ELEMENT)
                {
                    foreach (RhinoObject o in doc.Objects.GetObjectList(oe))
                    {
                        l = o.Attributes.GetUserString(UserStringKey);
                        if (l != null)
                        {
                            l = l.Split(wordSep)[0];
                            vs = StructList.CheckResult.No;
                            StructElem sd = StructElem.Parse(l, this);
                            if (sd != null)
                            {
                                StructElem a = structureObjects.structElements[sd.Index];
                                if (a != null)
                                    sd = a;
                                // Element objects in the token path are tested directly against
                                // the list's id tokens, without going through the element cache.
                                vs = structList.SelectFromTokens(sd.getIdTokens());
                                if (vs == StructList.CheckResult.Yes)
                                {
                                    for (int i = sd.nodes.GetUpperBound(0), ids = 0; ids <= i; ids++)
                                        inNode.Resize(sd.nodes[ids]);
                                    if (select)
                                        o.Select(true);
                                    else
                                    {
                                        doc.Objects.Show(o, true);
                                        doc.Objects.Show(sd.ObjectId, true);
                                    }
                                }
                                else if (!select)
                                {
                                    doc.Objects.Hide(o, true);
                                    doc.Objects.Hide(sd.ObjectId, true);
                                }
                            }
                        }
                    }
                    if (!select)
                        showNodesOfSelectedElements(doc, oe, inNode, wordSep);
                }
            }
            // The message and the redraw run after every branch. The redraw uses doc without a
            // null check.
            ggBasic.printMessage(EmbeddedResourceLoader.GetResourceString(18009));
            doc.Views.Redraw();
            return true;
        }

        /// <summary>
        /// An element object is shown, together with its stored model object, when at least one of
        /// its nodes is in inNode, and otherwise both are hidden. The stored object is looked up
        /// first so that a missing ObjectId is skipped.
        /// </summary>
        void showElementsOfSelectedNodes(RhinoDoc doc, ObjectEnumeratorSettings oe, StructList.StructListResultCache inNode, char[] wordSep)
        {
            foreach (RhinoObject o in doc.Objects.GetObjectList(oe))
            {
                string l = o.Attributes.GetUserString(UserStringKey);
                if (string.IsNullOrEmpty(l))
                    continue;
                // Objects whose first token does not parse as an element, such as node points, are
                // passed over here.
                StructElem sd = StructElem.Parse(l.Split(wordSep)[0], this);
                if (sd == null)
                    continue;
                StructElem a = structureObjects.structElements[sd.Index];
                if (a != null)
                    sd = a;
                bool inside = false;
                for (int i = sd.nodes.GetUpperBound(0), ids = 0; ids <= i; ids++)
                {
                    if (inNode.GetResult(sd.nodes[ids], null) == StructList.CheckResult.Yes)
                    {
                        inside = true;
                        doc.Objects.Show(o.Id, true);
                        RhinoObject ro = doc.Objects.Find(sd.ObjectId);
                        if (ro != null)
                            doc.Objects.Show(ro.Id, true);
                        break;
                    }
                }
                if (!inside)
                {
                    doc.Objects.Hide(o.Id, true);
                    RhinoObject ro = doc.Objects.Find(sd.ObjectId);
                    if (ro != null)
                        doc.Objects.Hide(ro.Id, true);
                }
            }
        }

        /// <summary>
        /// Node objects are shown when their index is in inNode and hidden when it is not. Objects
        /// that do not parse as nodes keep their current visibility.
        /// </summary>
        void showNodesOfSelectedElements(RhinoDoc doc, ObjectEnumeratorSettings oe, StructList.StructListResultCache inNode, char[] wordSep)
        {
            foreach (RhinoObject o in doc.Objects.GetObjectList(oe))
            {
                string l = o.Attributes.GetUserString(UserStringKey);
                if (string.IsNullOrEmpty(l))
                    continue;
                StructNode sn = StructNode.Parse(this, l.Split(wordSep)[0]);
                if (sn == null)
                    continue;
                if (inNode.GetResult(sn.Index, null) == StructList.CheckResult.Yes)
                    doc.Objects.Show(o.Id, true);
                else
                    doc.Objects.Hide(o.Id, true);
            }
        }

        /// <summary>
        /// When name is empty, a list dialog is shown, and any result other than OK is returned
        /// unchanged. The name is matched against the lists of type md ignoring case. An unknown
        /// name produces a new StructList of that type built from the name, which is not added to
        /// the collection.
        /// </summary>
        internal DialogResult ChooseStructList(RhinoDoc doc, StructListType md, bool select, bool showIsolatedObjects, string name)
        {
            string[] names = structureObjects.structLists.GetNamesOfType(md);
            if (name == "")
            {
                ListDlg listDlg = new ListDlg(names,
                    select ? EmbeddedResourceLoader.GetResourceString(19715) : EmbeddedResourceLoader.GetResourceString(19751),
                    EmbeddedResourceLoader.GetResourceString(20167),
                    select ? EmbeddedResourceLoader.GetResourceString(20137) : EmbeddedResourceLoader.GetResourceString(20130),
                    true);

                DialogResult result = listDlg.ShowDialog();
                if (result != DialogResult.OK)
                    return result;
                name = listDlg.nomList;
            }
            int max = names.GetUpperBound(0);
            int k = 0;
            for (; k <= max; k++)
            {
                if (string.Compare(names[k], name, true) == 0)
                    break;
            }
            StructList sg;
            if (k > max)
                sg = new StructList(0, EmbeddedResourceLoader.GetResourceString(20098), md, name, null);
            else
                sg = structureObjects.structLists.getByName(name);
            // The list is parsed before selection because SelectModelObjects reads the parsed
            // selector when the list is not numeric.
            sg.ParseSelector();
            if (SelectModelObjects(sg, doc, select, showIsolatedObjects, structureObjects.structLists))
                return DialogResult.OK;
            return DialogResult.Abort;
        }

        /// <summary>
        /// Unlicensed runs return false at once. From a file with a dialog, an empty path opens the
        /// file picker through readFile; the chosen path and its bare file name are stored on
        /// structureObjects, and a null result ends the import. From the clipboard, ggBasic.ni
        /// switches to the current culture, and missing text shows a warning and returns false.
        /// </summary>
        internal bool ImportModel(RhinoDoc doc, bool fromFile, bool showDialog, string path)
        {
            string filePath = "";
            if (Licensing.LicenseManager.getStatus() != Licensing.LicenseStatus.Licensed)
                return false;
            ggBasic.printMessage(EmbeddedResourceLoader.GetResourceString(20115));
            List<string> lines = new List<string>();
            if (fromFile)
            {
                if (showDialog)
                {
                    if (path == "")
                        lines = FieldKeywords.readFile(FileFilter, out filePath);
                    else
                        filePath = path;
                    structureObjects.filePath = filePath;
                    structureObjects.fileName = Path.GetFileNameWithoutExtension(filePath);
                    if (lines == null)
                        return false;
                }
                else
                    filePath = path;
            }
            else
            {
                ggBasic.ni = NumberFormatInfo.CurrentInfo;
                if (!Clipboard.ContainsText())
                {
                    MessageBox.Show(EmbeddedResourceLoader.GetResourceString(20093), EmbeddedResourceLoader.GetResourceString(20472), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }
                lines = FieldKeywords.readClipboard();
            }
            // The target layer is prepared before the draw options are edited, so existing model
            // objects are cleared or selected first.
            PrepareTargetLayer(doc);
            EditDrawOptions(showDialog, fromFile);
            return false;
        }

        /// <summary>
        /// With a dialog, the modal result of InterpretOptions is returned. On the command line,
        /// five toggles are offered in a loop: picking one writes its value straight into
        /// docOptions and prompts again, Enter accepts and returns true, and cancel or any other
        /// result returns false. Values picked before a cancel stay in docOptions.
        /// </summary>
        internal bool EditDrawOptions(bool showDialog, bool fromFile)
        {
            if (showDialog)
                return new InterpretOptions(fromFile).ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

            GetOption gom = new GetOption();
            gom.SetCommandPrompt(EmbeddedResourceLoader.GetResourceString(20401));
            gom.AcceptNothing(true);
            string no = EmbeddedResourceLoader.GetResourceString(20303), yes = EmbeddedResourceLoader.GetResourceString(20287);
            OptionToggle optionNodes = new OptionToggle(docOptions.optDrawNodes, no, yes);
            OptionToggle optionCL = new OptionToggle(docOptions.optDrawCL, no, yes);
            OptionToggle optionCLon3dLayer = new OptionToggle(docOptions.optDrawCLon3dLayer, no, yes);
            OptionToggle option3D = new OptionToggle(docOptions.optDraw3D, no, yes);
            OptionToggle option3DbyLayer = new OptionToggle(docOptions.optDraw3DbyLayer, no, yes);

            while (true)
            {
                // The options are cleared and added again on every pass, so the option indices are
                // fresh and each toggle shows its current value.
                gom.ClearCommandOptions();
                int nodesIndex = gom.AddOptionToggle(EmbeddedResourceLoader.GetResourceString(20227), ref optionNodes);
                int clIndex = gom.AddOptionToggle(EmbeddedResourceLoader.GetResourceString(20233), ref optionCL);
                int clOn3dLayerIndex = gom.AddOptionToggle(EmbeddedResourceLoader.GetResourceString(20248), ref optionCLon3dLayer);
                int draw3DIndex = gom.AddOptionToggle(EmbeddedResourceLoader.GetResourceString(19336), ref option3D);
                int draw3DbyLayerIndex = gom.AddOptionToggle(EmbeddedResourceLoader.GetResourceString(19306), ref option3DbyLayer);

                GetResult get_rc = gom.Get();
                if (get_rc == GetResult.Nothing)
                    return true;
                if (get_rc == GetResult.Cancel)
                    return false;
                if (get_rc != GetResult.Option)
                    return false;
                int ind = gom.Option().Index;
                if (ind == nodesIndex)
                    docOptions.optDrawNodes = optionNodes.CurrentValue;
                if (ind == clIndex)
                    docOptions.optDrawCL = optionCL.CurrentValue;
                if (ind == clOn3dLayerIndex)
                    docOptions.optDrawCLon3dLayer = optionCLon3dLayer.CurrentValue;
                if (ind == draw3DIndex)
                    docOptions.optDraw3D = option3D.CurrentValue;
                if (ind == draw3DbyLayerIndex)
                    docOptions.optDraw3DbyLayer = option3DbyLayer.CurrentValue;
            }
        }

        /// <summary>
        /// The typed output lists are filled with the non-null items. The returned list holds
        /// string lists in this order: nodes, sections, 2D properties, beam elements, 2D elements,
        /// struct lists, load cases. Elements that are neither beams nor 2D are left out of both
        /// element lists.
        /// </summary>
        internal List<List<string>> CollectModelLists(List<StructNode> nodes, List<IStructBeam> beams, List<IStructFiniteElement> finiteElements, List<StructMaterial> materials, List<StructPropSec> sections, List<Struct2DProp> props2d, List<StructList> structLists, List<StructLoadCase> loadCases, List<StructLoadCaseCombination> combinations)
        {
            int last = structureObjects.nodes.Last;
            List<List<string>> result = new List<List<string>>();
            List<string> strings = new List<string>(last + 1);
            for (int i = 1; i <= last; i++)
            {
                StructNode sn = structureObjects.nodes[i];
                if (sn != null)
                {
                    nodes.Add(sn);
                    strings.Add(sn.ToString());
                }
            }
            result.Add(strings);

            last = structureObjects.properties.Last;
            strings = new List<string>(last + 1);
            for (int i = 1; i <= last; i++)
            {
                StructPropSec section = structureObjects.properties[i];
                if (section != null)
                {
                    sections.Add(section);
                    strings.Add(section.ToString());
                }
            }
            result.Add(strings);

            strings = new List<string>();
            last = structureObjects.materials.Last;
            for (int i = 1; i <= last; i++)
            {
                StructMaterial material = structureObjects.materials[i];
                if (material != null)
                {
                    materials.Add(material);
                    strings.Add(material.ToString());
                }
            }

            last = structureObjects.props2d.Last;
            strings = new List<string>(last + 1);
            for (int i = 1; i <= last; i++)
            {
                Struct2DProp prop = structureObjects.props2d[i];
                if (prop != null)
                {
                    props2d.Add(prop);
                    strings.Add(prop.ToString());
                }
            }
            result.Add(strings);

            last = structureObjects.structElements.Last;
            strings = new List<string>(last + 1);
            List<string> strings2d = new List<string>(last);
            for (int i = 1; i <= last; i++)
            {
                StructElem sd = structureObjects.structElements[i];
                if (sd == null)
                    continue;
                if (sd.isBeam())
                {
                    // An element for which isBeam is true must implement IStructBeam, and a 2D
                    // element must implement IStructFiniteElement; otherwise the cast throws.
                    beams.Add((IStructBeam)sd);
                    strings.Add(sd.ToString());
                }
                else if (sd.is2D())
                {
                    finiteElements.Add((IStructFiniteElement)sd);
                    strings2d.Add(sd.ToString());
                }
            }
            result.Add(strings);
            result.Add(strings2d);

            last = structureObjects.structLists.Last;
            strings = new List<string>(last + 1);
            for (int i = 1; i <= last; i++)
            {
                StructList sl = structureObjects.structLists[i];
                if (sl != null)
                {
                    structLists.Add(sl);
                    strings.Add(sl.ToString());
                }
            }
            result.Add(strings);

            last = structureObjects.structLoadCases.Last;
            strings = new List<string>(last + 1);
            for (int i = 1; i <= last; i++)
            {
                StructLoadCase loadCase = structureObjects.structLoadCases[i];
                if (loadCase != null)
                {
                    loadCases.Add(loadCase);
                    strings.Add(loadCase.ToString());
                }
            }
            result.Add(strings);
            return result;
        }

        /// <summary>
        /// There are three modes. With multiple models, the layer is cleared without force, and the
        /// model layer's contents are deleted when requested. With a single model and deletion on,
        /// a forced clear is done. Otherwise every object carrying a model user string is selected.
        /// The method always returns true.
        /// </summary>
        internal bool PrepareTargetLayer(RhinoDoc doc)
        {
            if (docOptions.optMultipleModel)
            {
                ClearModelLayer(doc, false);
                if (docOptions.optDeleteExisting && LayerSet.modelLayer != null)
                    StructModelTools.DeleteLayerContents(this, LayerSet.modelLayer, doc);
            }
            else if (docOptions.optDeleteExisting)
                ClearModelLayer(doc, true);
            else if (doc != null)
            {
                foreach (RhinoObject o in doc.Objects.GetObjectList(new ObjectEnumeratorSettings()))
                {
                    if (!string.IsNullOrEmpty(o.Attributes.GetUserString(UserStringKey)))
                        doc.Objects.Select(o.Id);
                }
            }
            return true;
        }

        /// <summary>
        /// docChanges is turned off before DrawModel is called, so DrawModel sees it as disabled
        /// and leaves it off; the tracking is turned back on here only if it was on at entry.
        /// cleanUp runs after drawing, and doc must be non-null.
        /// </summary>
        internal bool RefreshModel(RhinoDoc doc)
        {
            bool enabled = GGRhinoUtil.Instance.docChanges.isEnabled;
            GGRhinoUtil.Instance.docChanges.disable();
            doc.Objects.UnselectAll();
            DrawModel(doc);
            if (enabled)
                GGRhinoUtil.Instance.docChanges.enable(true);
            structureObjects.cleanUp();
            if (!docOptions.optDeleteExisting)
                ggBasic.printMessage(EmbeddedResourceLoader.GetResourceString(19240));
            ggBasic.printMessage(EmbeddedResourceLoader.GetResourceString(21721));
            return true;
        }

        /// <summary>
        /// Conversion runs in this order: prefix filters, view choice, database and project, grid
        /// axes, storeys sorted by elevation, materials, analysis nodes, element analysis members,
        /// physical elements, slabs from the collected faces, and finally loads, combinations and
        /// groups. The order matters because later steps read IFC objects stored by earlier ones,
        /// for example cached materials and each element's ifcMember.
        /// </summary>
        internal DatabaseIfc ConvertToIfc(ModelView view, ConvertToIfcOptions options)
        {
            beamFilter = createPrefixFilter(options.BeamPrefix, true);
            columnFilter = createPrefixFilter(options.ColumnPrefix, true);
            IfcCache cache = new IfcCache();
            ModelView modelView = view;
            // When an analysis model is wanted, the IFC2x3 coordination view becomes its
            // NotAssigned variant, and any other view whose enum value is below 5 becomes
            // Ifc4NotAssigned.
            if (options.GenerateStructureAnalysis)
            {
                if (modelView == ModelView.Ifc2x3Coordination)
                    modelView = ModelView.Ifc2x3NotAssigned;
                else if ((int)modelView < 5)
                    modelView = ModelView.Ifc4NotAssigned;
            }
            DatabaseIfc db = new DatabaseIfc(modelView);
            // Owner history is turned off on the factory before any entity is created, so no
            // entity in this export gets one.
            db.Factory.Options.GenerateOwnerHistory = false;
            string projectName = EmbeddedResourceLoader.GetResourceString(21690);
            string buildingName = EmbeddedResourceLoader.GetResourceString(21662);
            string description = EmbeddedResourceLoader.GetResourceString(22142);
            if (Information != null && !string.IsNullOrEmpty(Information.Title))
            {
                projectName = Information.Title;
                buildingName = Information.Title;
            }
            IfcBuilding building = new IfcBuilding(db, buildingName) { Description = description };
            IfcProject project = new IfcProject(building, projectName, IfcUnitAssignment.Length.Metre);
            project.UnitsInContext.ApplyDefaultUnits();

            int last = structureObjects.gridlines.Last + 1;
            List<IfcGridAxis> numberedAxes = new List<IfcGridAxis>();
            List<IfcGridAxis> letteredAxes = new List<IfcGridAxis>();
            for (int i = 1; i < last; i++)
            {
                StructGridLine grid = structureObjects.gridlines[i];
                if (grid == null)
                    continue;
                IfcGridAxis axis = grid.toIfcGridAxis(db);
                if (axis != null)
                {
                    // An axis whose name contains any digit goes to the first axis list, and all
                    // other axes go to the second. Example: "12" and "A1" go to numberedAxes,
                    // while "A" goes to letteredAxes.
                    if (grid.Name.Any(char.IsDigit))
                        numberedAxes.Add(axis);
                    else
                        letteredAxes.Add(axis);
                }
            }
            if (numberedAxes.Count > 0 || letteredAxes.Count > 0)
                new IfcGrid(building, numberedAxes, letteredAxes, (List<IfcGridAxis>)null, new List<int>());

            last = structureObjects.gridPlanes.Last + 1;
            List<IfcBuildingStorey> storeys = new List<IfcBuildingStorey>();
            for (int i = 1; i < last; i++)
            {
                StructGridPlane plane = structureObjects.gridPlanes[i];
                if (plane != null && plane.isStorey)
                {
                    int pos = 0;
                    // This is an insertion sort: each storey is placed before the first one with a
                    // higher elevation, so equal elevations keep their insertion order. Example:
                    // elevations 3, 0, 6 end up as 0, 3, 6.
                    for (; pos < storeys.Count; pos++)
                    {
                        if (storeys[pos].Elevation > plane.elevation)
                            break;
                    }
                    IfcLocalPlacement placement = new IfcLocalPlacement(building.ObjectPlacement, new IfcAxis2Placement3D(new IfcCartesianPoint(db, 0, 0, plane.elevation)));
                    IfcBuildingStorey storey = new IfcBuildingStorey(building, placement, (IfcProductDefinitionShape)null) { Name = plane.Name, Elevation = plane.elevation };
                    storeys.Insert(pos, storey);
                }
            }
            last = structureObjects.stories.Last + 1;
            for (int i = 1; i < last; i++)
            {
                BuildingStory story = structureObjects.stories[i];
                // Building stories are merged into the same ascending list as the grid-plane
                // storeys, using the same insertion rule.
                if (story != null)
                {
                    int pos = 0;
                    for (; pos < storeys.Count; pos++)
                    {
                        if (storeys[pos].Elevation > story.mElevation)
                            break;
                    }
                    IfcLocalPlacement placement = new IfcLocalPlacement(building.ObjectPlacement, new IfcAxis2Placement3D(new IfcCartesianPoint(db, 0, 0, story.mElevation)));
                    IfcBuildingStorey storey = new IfcBuildingStorey(building, placement, (IfcProductDefinitionShape)null) { Name = story.Name, Elevation = story.mElevation };
                    storeys.Insert(pos, storey);
                }
            }

            last = structureObjects.materials.Last + 1;
            for (int i = 1; i < last; i++)
            {
                StructMaterial material = structureObjects.materials[i];
                if (material != null)
                    material.toIfc(db, cache);
            }

            // analysisModel stays null when no analysis is generated, and toIfcAnalysis still
            // receives that null.
            IfcStructuralAnalysisModel analysisModel = null;
            if (options.GenerateStructureAnalysis)
            {
                analysisModel = new IfcStructuralAnalysisModel(building, "", IfcAnalysisModelTypeEnum.LOADING_3D);
                last = structureObjects.nodes.Last + 1;
                for (int i = 1; i < last; i++)
                {
                    StructNode sn = structureObjects.nodes[i];
                    if (sn != null)
                        sn.toIfc(analysisModel, options, new List<int>());
                }
            }

            // One face collector is made per storey. With no storeys, a default storey at
            // elevation 0 is created so that slab faces still have a container.
            List<IfcStructuralSurfaceMember.StoreyFaces> storeyFaces = storeys.ConvertAll(x => new IfcStructuralSurfaceMember.StoreyFaces(x));
            if (storeys.Count == 0)
                storeyFaces.Add(new IfcStructuralSurfaceMember.StoreyFaces(new IfcBuildingStorey(building, EmbeddedResourceLoader.GetResourceString(22525), 0)));

            last = structureObjects.structElements.Last + 1;
            List<StructElem> physicalElements = new List<StructElem>();
            for (int i = 1; i < last; i++)
            {
                StructElem sd = structureObjects.structElements[i];
                if (sd != null)
                {
                    // ifcProduct and ifcMember are reset so that IFC objects from an earlier
                    // conversion into another database are not reused.
                    sd.ifcProduct = null;
                    sd.ifcMember = null;
                    sd.toIfcAnalysis(analysisModel, options, cache);
                    if (!sd.isAnalysisOnly)
                        physicalElements.Add(sd);
                }
            }
            // The physical pass starts only after every element has been through the analysis
            // pass, so physical conversion can use the analysis results.
            for (int i = 0; i < physicalElements.Count; i++)
                physicalElements[i].toIfcPhysical(building, options, cache, storeyFaces);

            foreach (IfcStructuralSurfaceMember.StoreyFaces faces in storeyFaces)
            {
                IfcSpatialElement container = faces.Storey;
                // With exactly one storey, slabs are placed directly in the building rather than
                // in that storey.
                if (storeys.Count == 1)
                    container = building;
                foreach (KeyValuePair<int, IfcConnectedFaceSet> pair in faces.SlabFaces)
                {
                    // pair.Key is a 2D property index. Faces whose property or material is missing
                    // are skipped and produce no slab.
                    Struct2DProp prop = structureObjects.props2d[pair.Key];
                    StructMaterial material = prop == null ? null : structureObjects.materials[prop.mMatIndex];
                    if (material == null)
                        continue;
                    IfcMaterial ifcMaterial = material.toIfc(db, cache);
                    IfcSlabType slabType = null;
                    // The slab type is cached by prop.ID, so every slab of one property shares a
                    // single IfcSlabType and material layer set.
                    if (!cache.slabTypes.TryGetValue(prop.ID, out slabType) && slabType == null)
                    {
                        slabType = new IfcSlabType(prop.Name, new IfcMaterialLayerSet(new IfcMaterialLayer(ifcMaterial, prop.mThickness, ""), prop.Name), IfcSlabTypeEnum.FLOOR);
                        cache.slabTypes[prop.ID] = slabType;
                    }
                    IfcMaterialLayerSet layerSet = slabType.MaterialLayerSet();
                    // The octree covers the face set's bounding box at pointTol and is used when
                    // the face set is optimized before the faces are converted to Breps.
                    ZenviNia.Geometry.NodeOctree octree = new ZenviNia.Geometry.NodeOctree(structureObjects.pointTol, pair.Value.GetBoundingBox(false));
                    pair.Value.Optimize(new IfcRepresentationItem.GeometryOptimizeOptions(structureObjects.pointTol, db.Tolerance, db.ToleranceAngleRadians), octree);
                    foreach (IfcFace face in pair.Value.CfsFaces)
                    {
                        Brep brep = face.GetBrep(new IfcRepresentationItem.GeometryGenerateOptions(structureObjects.pointTol, db.Tolerance, db.ToleranceAngleRadians) { Precise = true });
                        if (brep == null)
                            continue;
                        try
                        {
                            IfcRepresentationItem.ConvertCurveOptions curveOptions = new IfcRepresentationItem.ConvertCurveOptions(db);
                            // One slab is made per face with a depth equal to the negative total
                            // layer thickness. A face that throws is reported and skipped, so one
                            // bad face does not stop the export.
                            new IfcSlab(container, slabType, brep, -layerSet.TotalThickness, true, (List<Plane>)null, curveOptions, new List<int>());
                        }
                        catch (Exception ex)
                        {
                            ggBasic.printMessage(ex.Message);
                        }
                    }
                }
            }

            if (options.GenerateStructureAnalysis)
            {
                // Load cases are converted before loads because each load needs its case's IFC
                // object. A load whose case is missing or failed to convert is dropped, and a
                // load that throws is reported and dropped.
                last = structureObjects.structLoadCases.Last + 1;
                for (int i = 1; i < last; i++)
                {
                    StructLoadCase loadCase = structureObjects.structLoadCases[i];
                    if (loadCase != null)
                        loadCase.ToIfc(analysisModel);
                }
                last = structureObjects.structLoads.Last + 1;
                for (int i = 1; i < last; i++)
                {
                    StructLoad load = structureObjects.structLoads[i];
                    if (load == null)
                        continue;
                    try
                    {
                        StructLoadCase loadCase = structureObjects.structLoadCases[load.CaseNumber];
                        if (loadCase != null && loadCase.IfcLoadCase != null)
                            load.AddToIfcModel(analysisModel, loadCase.IfcLoadCase);
                    }
                    catch (Exception e) { ggBasic.printMessage(e.Message); }
                }
                // Combinations are added after the load cases have been converted.
                last = structureObjects.structLoadCombinations.Last + 1;
                for (int i = 1; i < last; i++)
                {
                    StructLoadCaseCombination combination = structureObjects.structLoadCombinations[i];
                    if (combination != null)
                        combination.AddToModel(analysisModel, new List<int>());
                }
                // Each struct list is exported as a group into the analysis model, and only when
                // analysis generation is on.
                last = structureObjects.structLists.Last + 1;
                for (int i = 1; i < last; i++)
                {
                    StructList sl = structureObjects.structLists[i];
                    if (sl != null)
                        sl.ExportToIfcGroup(analysisModel);
                }
            }
            return db;
        }

        /// <summary>
        /// Nodes are found or created at both ends of each curve within tolLocal, so curves that
        /// share endpoints share nodes. A negative tol falls back to 0.001 for node matching only.
        /// With skipConnected, a curve is ignored when sn1 already has an element to sn2. Element
        /// numbers given to StructElem.Create count up from 1 within each call. The method always
        /// returns true.
        /// </summary>
        internal bool CreateElementsFromCurves(List<Curve> axisCurves, bool skipConnected, double tol)
        {
            double tolLocal = tol;
            if (tolLocal < 0)
                tolLocal = 0.001;
            int numCurves = axisCurves.Count;
            int actCounter = 1;
            int elemCounter = 1;
            bool created;
            for (int index = 0; index < numCurves; index++)
            {
                Curve c = axisCurves[index];
                // The length test uses tol as passed, so with a negative tol no curve is skipped
                // for being too short.
                if (c.GetLength() < tol)
                    continue;
                Point3d p = c.PointAtStart;
                StructNode sn1 = structureObjects.findOrCreateNode(p, ref actCounter, tolLocal, out created);
                p = c.PointAtEnd;
                StructNode sn2 = structureObjects.findOrCreateNode(p, ref actCounter, tolLocal, out created);
                if (skipConnected && sn1.findElementTo(sn2.Index) != null)
                    continue;
                StructElem sd = StructElem.Create(elemCounter++);
                sd.nodes = new int[] { sn1.Index, sn2.Index };
                sd.mAxisCurve = c;
                structureObjects.addElement(sd);
            }
            return true;
        }

        /// <summary>
        /// The message box appears only when the status is not Licensed; otherwise nothing happens.
        /// </summary>
        internal void CheckLicense()
        {
            if (Licensing.LicenseManager.getStatus() != Licensing.LicenseStatus.Licensed)
                MessageBox.Show(EmbeddedResourceLoader.GetResourceString(20583) + AppInfo.ProductName + EmbeddedResourceLoader.GetResourceString(21376), EmbeddedResourceLoader.GetResourceString(21350), MessageBoxButtons.OK);
        }

        /// <summary>
        /// The command name comes from embedded resources rather than a literal.
        /// </summary>
        internal string GetCommandName()
        {
            return EmbeddedResourceLoader.GetResourceString(21361);
        }

        /// <summary>
        /// The command description is likewise read from embedded resources.
        /// </summary>
        internal string GetCommandDescription()
        {
            return EmbeddedResourceLoader.GetResourceString(21312);
        }
    }
}
