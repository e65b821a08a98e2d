/*
 * Moves a structure model between its node list model.bva.byv, its element list model.bva.byr and
 * the objects of a document. Model objects are recognised by a user string stored under
 * StructureAnalysisModel.UserStringKey. Lists are walked by index up to Last, with null slots
 * treated as gaps, and positions are converted with the plugin's CAD scale factors and transforms.
 * Some methods turn the lists into text for export or the clipboard; others delete, prune, count
 * or rebuild model content, and the last two build axis preview lines and section geometry. The
 * class keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using ZenviNia;
using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLists;

using Color = System.Drawing.Color;
using Point = Rhino.Geometry.Point;
using Plugin = ZenviNia.SolviFen.SolviFen;

internal static class StructModelTools
{
    /// <summary>
    /// Gathers the non-null nodes, then the non-null elements. The text is the command name, each
    /// node, each element and the command description, with resource string 32114 appended after
    /// every piece except the description. A list whose Last is 0 or below adds nothing; with
    /// byv.Last = 3 and slot 2 empty, nodes 0, 1 and 3 are written.
    /// </summary>
    internal static string ExportModelText(StructureAnalysisModel model)
    {
        List<StructNode> nodes = new List<StructNode>();
        List<StructElem> elements = new List<StructElem>();

        int last = model.bva.byv.Last;
        if (last > 0)
        {
            for (int i = 0; i <= last; i++)
            {
                StructNode node = model.bva.byv[i];
                if (node != null)
                    nodes.Add(node);
            }
        }
        last = model.bva.byr.Last;
        if (last > 0)
        {
            for (int i = 1; i <= last; i++)
            {
                StructElem element = model.bva.byr[i];
                if (element != null)
                    elements.Add(element);
            }
        }

        string text = model.GetCommandName() + EmbeddedResourceLoader.GetResourceString(32114);
        foreach (StructNode node in nodes)
            text += node.ToString() + EmbeddedResourceLoader.GetResourceString(32114);
        foreach (StructElem element in elements)
            text += element.ToString() + EmbeddedResourceLoader.GetResourceString(32114);
        text += model.GetCommandDescription();
        return text;
    }

    /// <summary>
    /// Deletes, on this layer and recursively on every child layer, only the objects that carry a
    /// non-empty model user string; untagged objects on the same layers stay.
    /// </summary>
    internal static bool DeleteLayerContents(StructureAnalysisModel model, Layer layer, RhinoDoc doc)
    {
        RhinoObject[] objects = doc.Objects.FindByLayer(layer);
        for (int i = 0; i < objects.Length; i++)
        {
            RhinoObject obj = objects[i];
            if (!string.IsNullOrEmpty(obj.Attributes.GetUserString(StructureAnalysisModel.UserStringKey)))
                doc.Objects.Delete(obj.Id, true);
        }
        Layer[] children = layer.GetChildren();
        if (children != null)
        {
            for (int i = 0; i < children.Length; i++)
                DeleteLayerContents(model, children[i], doc);
        }
        return false;
    }

    /// <summary>
    /// Returns an array indexed like the node list, holding a NodeEntry for each existing node and
    /// null for gaps. The second pass counts in ccm how many element references point at each node.
    /// Example: with byv.Last = 6 and an element whose dga is {2, 2, 7}, entries[2].ccm grows by 2,
    /// and node 7 is reported through printMessage because it lies past the table.
    /// </summary>
    internal static NodeEntry[] BuildNodeTable(StructureAnalysisModel model)
    {
        int lastNode = model.bva.byv.Last;
        NodeEntry[] entries = new NodeEntry[lastNode + 1];
        for (int i = 0; i <= lastNode; i++)
        {
            StructNode node = model.bva.byv[i];
            if (node != null)
            {
                entries[i] = new NodeEntry(node.cdf, node.pvz);
                entries[i].Guid = node.Guid;
            }
        }

        int lastElement = model.bva.byr.Last;
        for (int i = 0; i <= lastElement; i++)
        {
            StructElem element = model.bva.byr[i];
            if (element == null)
                continue;
            for (int j = 0; j <= element.dga.GetUpperBound(0); j++)
            {
                int nodeId = element.dga[j];
                // A reference past the table and a reference to an empty slot both print the same
                // resource message naming the node id and the element's cdf, and neither is
                // counted.
                if (nodeId > lastNode)
                {
                    ggBasic.printMessage(EmbeddedResourceLoader.GetResourceString(32019) + nodeId.ToString() + EmbeddedResourceLoader.GetResourceString(32488) + element.cdf.ToString() + EmbeddedResourceLoader.GetResourceString(32437));
                }
                else
                {
                    NodeEntry entry = entries[nodeId];
                    if (entry == null)
                        ggBasic.printMessage(EmbeddedResourceLoader.GetResourceString(32019) + nodeId.ToString() + EmbeddedResourceLoader.GetResourceString(32488) + element.cdf.ToString() + EmbeddedResourceLoader.GetResourceString(32437));
                    else
                        entry.ccm++;
                }
            }
        }
        return entries;
    }

    /// <summary>
    /// Fills a new model with the nodes and elements whose cdr() is true, then adds every node
    /// referenced by a kept element, even if that node failed cdr(). Example: if node 4 fails cdr()
    /// but a kept element has dga {3, 4}, node 4 still appears in the result.
    /// </summary>
    internal static StructureAnalysisModel PruneModel(StructureAnalysisModel model)
    {
        StructureAnalysisModel pruned = new StructureAnalysisModel();
        int last = model.bva.byv.Last;
        // Sized to the source's Last, the same bound as the node ids read from dga below, which
        // are looked up directly in pruned.bva.byv.
        pruned.bva.byv.resize(last);
        for (int i = 0; i <= last; i++)
        {
            StructNode node = model.bva.byv[i];
            if (node != null && node.cdr())
                pruned.bva.caj(node);
        }

        last = model.bva.byr.Last;
        pruned.bva.byr.resize(last);
        for (int i = 0; i <= last; i++)
        {
            StructElem element = model.bva.byr[i];
            if (element == null || !element.cdr())
                continue;
            pruned.bva.cai(element);
            int upper = element.dga.GetUpperBound(0);
            for (int j = 0; j <= upper; j++)
            {
                int nodeId = element.dga[j];
                if (pruned.bva.byv[nodeId] == null)
                    pruned.bva.caj(model.bva.byv[nodeId]);
            }
        }
        return pruned;
    }

    /// <summary>
    /// Rebuilds a model from document objects tagged with the model user string, parsing each tag
    /// against the given model. With select true, the user picks curves and only elements are read
    /// from the tags. Otherwise every non-hidden object except grips, lights and phantoms is
    /// scanned for both nodes and elements.
    /// </summary>
    internal static StructureAnalysisModel ImportModel(StructureAnalysisModel model, string prompt, bool select, RhinoDoc doc)
    {
        StructureAnalysisModel imported = new StructureAnalysisModel(0.0001);
        string userText = "";

        if (select)
        {
            GetObject getObjects = new GetObject();
            getObjects.SetCommandPrompt(prompt);
            getObjects.GeometryFilter = ObjectType.Curve;
            getObjects.GetMultiple(1, 0);
            // Cancelling the pick returns null, whereas the scan mode always returns a model,
            // possibly an empty one.
            if (getObjects.CommandResult() != Result.Success)
                return null;

            for (int i = 0; i < getObjects.ObjectCount; i++)
            {
                RhinoObject obj = getObjects.Object(i).Object();
                userText = obj.Attributes.GetUserString(StructureAnalysisModel.UserStringKey);
                if (string.IsNullOrEmpty(userText))
                    continue;
                StructElem element = StructElem.Parse(userText, model);
                // In selection mode only elements passing ddd() are taken. Their end nodes are
                // made from the curve's start and end points, converted from CAD units, and a node
                // already added keeps its first position.
                if (element == null || !element.ddd())
                    continue;
                // Storing the curve's Id lets later code such as DrawElementAxes find the drawing
                // object again through element.Guid.
                element.Guid = obj.Id;
                imported.bva.cai(element);
                Curve curve = obj.Geometry as Curve;
                int nodeId = element.dga[0];
                if (imported.bva.byv[nodeId] == null)
                    imported.bva.caj(new StructNode(nodeId, curve.PointAtStart * Plugin.mScaleFromCAD));
                nodeId = element.dga[1];
                if (imported.bva.byv[nodeId] == null)
                    imported.bva.caj(new StructNode(nodeId, curve.PointAtEnd * Plugin.mScaleFromCAD));
            }
        }
        else
        {
            ObjectEnumeratorSettings settings = new ObjectEnumeratorSettings();
            settings.IncludeGrips = false;
            settings.IncludeLights = false;
            settings.IncludePhantoms = false;

            foreach (RhinoObject obj in doc.Objects.GetObjectList(settings))
            {
                if (obj.IsHidden)
                    continue;
                userText = obj.Attributes.GetUserString(StructureAnalysisModel.UserStringKey);
                if (string.IsNullOrEmpty(userText))
                    continue;
                // One tag is tried both as a node and as an element, so a single object may add to
                // either list or to both.
                StructNode node = StructNode.Parse(model, userText);
                if (node != null)
                {
                    Point point = obj.Geometry as Point;
                    // A node keeps the position parsed from its tag unless the object is a point;
                    // then the point's location, scaled from CAD units, replaces it.
                    if (point != null)
                        node.pvz = point.Location * Plugin.mScaleFromCAD;
                    imported.bva.caj(node);
                }
                StructElem element = StructElem.Parse(userText, model);
                if (element != null)
                {
                    element.Guid = obj.Id;
                    imported.bva.cai(element);
                }
            }
        }
        return imported;
    }

    /// <summary>
    /// Asks whether to copy only picked points or all model nodes, then puts the command name, the
    /// node texts and the command description on the clipboard. Returns the non-success result as
    /// an int when a prompt is cancelled, and 0 after copying.
    /// </summary>
    internal static int CopyModelToClipboard(StructureAnalysisModel model, RhinoDoc doc)
    {
        GetOption getOption = new GetOption();
        getOption.SetCommandPrompt(EmbeddedResourceLoader.GetResourceString(32353));
        bool selectNodes = false;
        OptionToggle toggle = new OptionToggle(selectNodes, EmbeddedResourceLoader.GetResourceString(31037), EmbeddedResourceLoader.GetResourceString(31645));
        getOption.AddOptionToggle(EmbeddedResourceLoader.GetResourceString(31615), ref toggle);
        getOption.AcceptNothing(true);
        GetResult getResult = getOption.Get();
        // Each click on the toggle returns Option, so the prompt repeats until the user presses
        // Enter or cancels; the toggle's final value picks the mode.
        while (getResult == GetResult.Option)
            getResult = getOption.Get();
        selectNodes = toggle.CurrentValue;

        Result result = getOption.CommandResult();
        if (result != Result.Success)
            return (int)result;

        string text = model.GetCommandName();
        // ggBasic.ni holds the current culture's format while node texts are built and is set to a
        // copy of this culture's number format afterwards.
        CultureInfo culture = new CultureInfo(EmbeddedResourceLoader.GetResourceString(31562));

        if (selectNodes)
        {
            GetObject getObjects = new GetObject();
            getObjects.SetCommandPrompt(EmbeddedResourceLoader.GetResourceString(31564));
            getObjects.GeometryFilter = ObjectType.Point;
            getObjects.GetMultiple(1, 0);
            result = getObjects.CommandResult();
            if (result != Result.Success)
                return (int)result;

            int count = getObjects.ObjectCount;
            string userText = "";
            for (int i = 0; i < count; i++)
            {
                RhinoObject obj = getObjects.Object(i).Object();
                userText = obj.Attributes.GetUserString(StructureAnalysisModel.UserStringKey);
                if (string.IsNullOrEmpty(userText))
                    continue;
                // Picked points are converted with mXformFromCAD rather than the scale factor
                // ImportModel uses, and only a node that parses adds text.
                StructNode node = StructNode.Parse(model, userText);
                if (node == null)
                    continue;
                Point point = obj.Geometry as Point;
                if (point != null)
                {
                    Point3d location = point.Location;
                    location.Transform(Plugin.mXformFromCAD);
                    node.pvz = location;
                    ggBasic.ni = NumberFormatInfo.CurrentInfo;
                    text += node.ToString() + EmbeddedResourceLoader.GetResourceString(31537);
                    ggBasic.ni = (NumberFormatInfo)culture.NumberFormat.Clone();
                }
            }
            ggBasic.printMessage(EmbeddedResourceLoader.GetResourceString(31540) + StructureAnalysisModel.UserStringKey + EmbeddedResourceLoader.GetResourceString(17638));
        }
        else
        {
            int lastNode = model.bva.byv.Last;
            ggBasic.ni = NumberFormatInfo.CurrentInfo;
            for (int i = 1; i <= lastNode; i++)
            {
                StructNode node = model.bva.byv[i];
                if (node == null)
                    continue;
                // Each node's object is found through its Guid. The converted point location is
                // written back into the model's own node; a hidden object still gets that update
                // but adds no text.
                RhinoObject obj = doc.Objects.Find(node.Guid);
                if (obj == null)
                    continue;
                Point point = obj.Geometry as Point;
                if (point != null)
                {
                    Point3d location = point.Location;
                    location.Transform(Plugin.mXformFromCAD);
                    node.pvz = location;
                }
                if (!obj.IsHidden)
                    text += node.ToString() + EmbeddedResourceLoader.GetResourceString(31537);
            }
            ggBasic.ni = (NumberFormatInfo)culture.NumberFormat.Clone();
            RhinoApp.Write(EmbeddedResourceLoader.GetResourceString(17644) + StructureAnalysisModel.UserStringKey + EmbeddedResourceLoader.GetResourceString(17638));
        }

        ggBasic.ni = NumberFormatInfo.CurrentInfo;
        text += model.GetCommandDescription();
        ggBasic.ni = (NumberFormatInfo)culture.NumberFormat.Clone();
        System.Windows.Forms.Clipboard.SetText(text);
        return 0;
    }

    internal static Result ReportGroupedIds(StructureAnalysisModel model)
    {
        // Flags every node and element id found among the user's picked tagged objects. For each
        // list it then reports the count, the lowest and highest id, and the ids passed through
        // StructList.CompactRanges. Example: picked nodes 3, 4, 5 and 9 give a count of 4, first 3
        // and last 9.
        int lastNode = model.bva.byv.Last;
        int lastElement = model.bva.byr.Last;
        StructList.CheckResult[] nodeFlags = new StructList.CheckResult[lastNode + 1];
        StructList.CheckResult[] elementFlags = new StructList.CheckResult[lastElement + 1];
        string report = "";

        GetObject getObjects = new GetObject();
        getObjects.SetCommandPrompt(EmbeddedResourceLoader.GetResourceString(17544));
        getObjects.GetMultiple(0, 0);
        if (getObjects.CommandResult() != Result.Success)
            return getObjects.CommandResult();

        int count = getObjects.ObjectCount;
        string userText = "";
        for (int i = 0; i < count; i++)
        {
            userText = getObjects.Object(i).Object().Attributes.GetUserString(StructureAnalysisModel.UserStringKey);
            if (string.IsNullOrEmpty(userText))
                continue;
            // A tag that parses as a node is not also tried as an element, unlike in ImportModel's
            // scan.
            StructNode node = StructNode.Parse(model, userText);
            if (node != null)
            {
                int id = node.cdf;
                // Ids above the current bound grow the flag array: with lastNode = 10 and id 14, a
                // 15-slot array is made, slots 0 to 10 are copied, and lastNode becomes 14. Ids of
                // 0 or below are never flagged.
                if (id > lastNode)
                {
                    StructList.CheckResult[] grown = new StructList.CheckResult[id + 1];
                    Array.Copy(nodeFlags, grown, lastNode + 1);
                    nodeFlags = grown;
                    lastNode = id;
                }
                if (id > 0)
                    nodeFlags[id] = StructList.CheckResult.Selected;
            }
            else
            {
                StructElem element = StructElem.Parse(userText, model);
                if (element != null)
                {
                    int id = element.cdf;
                    if (id > lastElement)
                    {
                        StructList.CheckResult[] grown = new StructList.CheckResult[id + 1];
                        Array.Copy(elementFlags, grown, lastElement + 1);
                        elementFlags = grown;
                        lastElement = id;
                    }
                    if (id > 0)
                        elementFlags[id] = StructList.CheckResult.Selected;
                }
            }
        }

        int index = 1;
        while (index <= lastNode && nodeFlags[index] != StructList.CheckResult.Selected)
            index++;
        string ids = "";
        // found starts at 1 because the first flagged id is taken before the counting loop.
        int found = 1;
        int first;
        if (index <= lastNode)
        {
            first = index;
            ids += (index++).ToString() + EmbeddedResourceLoader.GetResourceString(17525);
            for (; index <= lastNode; index++)
            {
                if (nodeFlags[index] == StructList.CheckResult.Selected)
                {
                    ids += index.ToString() + EmbeddedResourceLoader.GetResourceString(17525);
                    found++;
                }
            }
            // Scanning down from the top finds the highest flagged id. The scan always stops by
            // first, which is flagged, so a report entry is added whenever any node id was
            // collected.
            for (index = lastNode; index > 0; index--)
            {
                if (nodeFlags[index] == StructList.CheckResult.Selected)
                {
                    report += EmbeddedResourceLoader.GetResourceString(17492) + found.ToString() + EmbeddedResourceLoader.GetResourceString(18223) + first.ToString() + EmbeddedResourceLoader.GetResourceString(16627) + index.ToString() + EmbeddedResourceLoader.GetResourceString(19753) + StructList.CompactRanges(ids) + EmbeddedResourceLoader.GetResourceString(19736);
                    break;
                }
            }
        }

        index = 1;
        while (index <= lastElement && elementFlags[index] != StructList.CheckResult.Selected)
            index++;
        ids = "";
        found = 1;
        if (index <= lastElement)
        {
            first = index;
            ids += (index++).ToString() + EmbeddedResourceLoader.GetResourceString(17525);
            for (; index <= lastElement; index++)
            {
                if (elementFlags[index] == StructList.CheckResult.Selected)
                {
                    ids += index.ToString() + EmbeddedResourceLoader.GetResourceString(17525);
                    found++;
                }
            }
            for (index = lastElement; index > 0; index--)
            {
                if (elementFlags[index] == StructList.CheckResult.Selected)
                {
                    report += EmbeddedResourceLoader.GetResourceString(20449) + found.ToString() + EmbeddedResourceLoader.GetResourceString(20441) + first.ToString() + EmbeddedResourceLoader.GetResourceString(18448) + index.ToString() + EmbeddedResourceLoader.GetResourceString(18935) + StructList.CompactRanges(ids) + EmbeddedResourceLoader.GetResourceString(19736);
                    break;
                }
            }
        }

        // The clipboard is written only when at least one node or element id was collected;
        // otherwise only a resource message is printed. Both cases return Success.
        if (report != "")
        {
            System.Windows.Forms.Clipboard.SetText(report);
            ggBasic.printMessage(report + EmbeddedResourceLoader.GetResourceString(19736));
            ggBasic.printMessage(EmbeddedResourceLoader.GetResourceString(18897));
            RhinoDoc.ActiveDoc.Views.Redraw();
        }
        else
            ggBasic.printMessage(EmbeddedResourceLoader.GetResourceString(18870));
        return Result.Success;
    }

    /// <summary>
    /// Refills lines with axis markers for each element whose document object exists and is not
    /// hidden. It works in CAD space, with red for X, green for Y and blue for Z.
    /// </summary>
    internal static void DrawElementAxes(List<ColoredLine> lines, StructureAnalysisModel model)
    {
        lines.Clear();
        Color xColor = Color.FromArgb(255, 0, 0);
        Color yColor = Color.FromArgb(0, 255, 0);
        Color zColor = Color.FromArgb(0, 0, 255);
        double scale = Plugin.mScaleToCAD;
        int last = model.bva.byr.Last;
        RhinoDoc doc = RhinoDoc.ActiveDoc;

        for (int i = 1; i <= last; i++)
        {
            StructElem element = model.bva.byr[i];
            if (element == null)
                continue;
            RhinoObject obj = doc.Objects.Find(element.Guid);
            if (obj == null || obj.IsHidden)
                continue;

            // Elements passing ddd() get only Y and Z lines, drawn from a point moved along the
            // plane's X axis by the smaller of mScaleToCAD and a tenth of the curve length. With
            // mScaleToCAD = 1000 and a curve 500 long, the shift is 50.
            if (element.ddd())
            {
                // The curve is duplicated so that moving it into CAD space leaves element.pwj
                // untouched.
                Curve curve = element.pwj.DuplicateCurve();
                curve.Transform(Plugin.mXformToCAD);
                Plane plane = element.OrientationPlane();
                plane.Transform(Plugin.mXformToCAD);
                double offset = Math.Min(scale, curve.GetLength() / 10d);
                Point3d origin = plane.Origin + plane.XAxis * offset;
                lines.Add(new ColoredLine(origin, origin + plane.YAxis, yColor));
                lines.Add(new ColoredLine(origin, origin + plane.ZAxis, zColor));
                continue;
            }

            // Other elements need dde() and a set orientation plane, and get all three axes from
            // the plane's origin.
            if (!element.dde())
                continue;
            Plane orientation = element.OrientationPlane();
            if (orientation == Plane.Unset)
                continue;
            orientation.Transform(Plugin.mXformToCAD);
            Point3d center = orientation.Origin;
            lines.Add(new ColoredLine(center, center + orientation.XAxis, xColor));
            lines.Add(new ColoredLine(center, center + orientation.YAxis, yColor));
            lines.Add(new ColoredLine(center, center + orientation.ZAxis, zColor));
        }
    }

    /// <summary>
    /// Adds section geometry along curve and returns the new object's Id, or Guid.Empty when no
    /// geometry is made. A linear curve with useBlock set becomes an instance of the named block,
    /// built on first use. Every other case is added as a solid from StructPropSec.cqt.
    /// </summary>
    internal static Guid AddSectionObject(RhinoDoc doc, GeomXsect section, Curve curve, Point3d orientationPoint, double rotation, string blockName, bool useBlock, ObjectAttributes attributes, ObjectAttributes blockAttributes, double tolerance, IfcCardinalPointReference cardinalPoint, bool flagA, bool flagB)
    {
        if (section == null)
            return Guid.Empty;

        if (useBlock)
        {
            // A temporary element with pwk set to rotation, used only for its dds plane below.
            StructElem element = new StructElem(0, -1, -2, -3) { pwk = rotation };
            if (curve.IsLinear(tolerance))
            {
                InstanceDefinition definition = doc.InstanceDefinitions.Find(blockName, false);
                // When no definition exists, the section brep is added to the document and passed
                // to Plugin.ajn with the block name and current layer index. The definition is
                // then looked up again by name, and the temporary object is deleted.
                if (definition == null)
                {
                    Brep sectionBrep = section.GetBrep(cardinalPoint, flagA, flagB);
                    if (sectionBrep == null)
                        return Guid.Empty;
                    Guid tempId = doc.Objects.AddBrep(sectionBrep);
                    RhinoObject tempObject = doc.Objects.Find(tempId);
                    Plugin.ajn(doc, tempObject, blockName, doc.Layers.CurrentLayerIndex);
                    definition = doc.InstanceDefinitions.Find(blockName, false);
                    doc.Objects.Delete(tempId, true);
                }
                double length = curve.GetLength();
                // The stretch applies first, scaling world X by the curve length (by 4 for a curve
                // 4 long). orient then maps world XY onto the plane dds builds from the curve's
                // start, end and orientationPoint.
                Transform stretch = Transform.Scale(Plane.WorldXY, length, 1d, 1d);
                Transform orient = Transform.ChangeBasis(element.dds(curve.PointAtStart, curve.PointAtEnd, orientationPoint), Plane.WorldXY);
                return doc.Objects.AddInstanceObject(definition.Index, orient * stretch, blockAttributes);
            }
        }

        // Non-linear curves and calls without useBlock arrive here, and the solid is added with
        // attributes rather than blockAttributes.
        Brep solid = StructPropSec.cqt(section, curve, orientationPoint, rotation, tolerance, cardinalPoint, flagA, flagB);
        if (solid == null)
            return Guid.Empty;
        return doc.Objects.AddBrep(solid, attributes);
    }
}
