/*
 * Declares the contract for structural lists: structural objects that are also serializable and
 * disposable, with a settable list type and a read-only Def string.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.UI;
using Rhino;
using Rhino.DocObjects;

namespace ZenviNia.Structure.StructLists
{
    public interface IStructList : IStructObj, ISerializable, IDisposable
    {
        StructListType Type { get; set; }
        string Def { get; }
    }
}
