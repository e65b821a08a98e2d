/*
 * Finds or creates a base layer for a structure model and a fixed group of child layers under it,
 * and keeps them in fields for later drawing. CreateLayers derives the base name, sets each
 * child's visibility from the draw and force flags, whether the matching model list has entries
 * past index 0, and drawing options on StructureModel.buy. FindBaseLayer resolves only the base
 * layer.
 */
using System.Drawing;

using Rhino;
using Rhino.DocObjects;

using ZenviNia.Structure;

using Plugin = ZenviNia.SolviFen.SolviFen;

internal class LayerSet
{
    internal Layer BaseLayer;
    internal Layer Layer3D;
    internal Layer CenterLineLayer;
    internal Layer NodeLayer;
    internal Layer ElementLayer;
    internal Layer LineLayer;
    internal Layer AreaLayer;
    internal Layer GridLayer;
    /// <summary>
    /// CreateLayers sets this to true when draw or force is passed, and never sets it back to
    /// false.
    /// </summary>
    internal bool LayersReady;

    internal LayerSet()
    {
    }

    internal bool CreateLayers(RhinoDoc doc, StructureModel model, bool draw, bool force)
    {
        if (draw || force)
            LayersReady = true;

        string name = StructureAnalysisModel.LayerName;
        // With several models enabled, each model gets its own base layer, named from the shared
        // name, a resource string and model.bva.byo.
        if (StructureModel.buy.optMultipleModel)
            name = StructureAnalysisModel.LayerName + EmbeddedResourceLoader.GetResourceString(32220) + model.bva.byo;

        BaseLayer = Plugin.findLayer(doc, name, null, draw);

        Color color = Color.FromArgb(200, 0, 0);
        bool visible = force || draw && model.bva.byv.Last > 0 && StructureModel.buy.optDrawNodes;
        NodeLayer = Plugin.findLayer(doc, name + EmbeddedResourceLoader.GetResourceString(32458), BaseLayer, visible, color);

        // optDrawCLon3dLayer moves centre-line visibility to Layer3D. With draw true and both
        // centre-line options on, this layer stays hidden unless force is passed.
        visible = force || draw && model.bva.byr.Last > 0 && StructureModel.buy.optDrawCL && !StructureModel.buy.optDrawCLon3dLayer;
        CenterLineLayer = Plugin.findLayer(doc, name + EmbeddedResourceLoader.GetResourceString(32461), BaseLayer, visible, color);

        visible = force || draw && model.bva.byr.Last > 0 && (StructureModel.buy.optDraw3D || StructureModel.buy.optDrawCLon3dLayer);
        color = Color.FromArgb(0, 200, 0);
        Layer3D = Plugin.findLayer(doc, name + EmbeddedResourceLoader.GetResourceString(32257), BaseLayer, visible, color);

        // Unlike the three layers above, these four ignore force and show only when draw is true.
        visible = draw && model.bva.byw.Last > 0 && StructureModel.buy.optDrawLines;
        LineLayer = Plugin.findLayer(doc, name + EmbeddedResourceLoader.GetResourceString(32271), BaseLayer, visible);

        visible = draw && model.bva.bze.Last > 0;
        ElementLayer = Plugin.findLayer(doc, name + EmbeddedResourceLoader.GetResourceString(32278), BaseLayer, visible);

        visible = draw && model.bva.bzb.Last > 0 && StructureModel.buy.optDrawArea;
        AreaLayer = Plugin.findLayer(doc, name + EmbeddedResourceLoader.GetResourceString(32747), BaseLayer, visible);

        visible = draw && model.bva.byt.Last > 0 && StructureModel.buy.optDrawGridLine;
        GridLayer = Plugin.findLayer(doc, name + EmbeddedResourceLoader.GetResourceString(32760), BaseLayer, visible);

        return true;
    }

    internal Layer FindBaseLayer(RhinoDoc doc, string name, bool visible)
    {
        BaseLayer = Plugin.findLayer(doc, name, null, visible);
        // Falls back to the document's current layer, so the result is null only when the lookup
        // fails and doc is null.
        if (BaseLayer == null && doc != null)
            BaseLayer = doc.Layers.CurrentLayer;
        return BaseLayer;
    }
}
