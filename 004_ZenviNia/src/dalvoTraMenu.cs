/*
 * Groups indexed records by case name. SelectionSet holds NamedGroup objects, and each NamedGroup
 * keeps IndexedRecord items sorted by Key. Each record holds ValueEntry items that pair a
 * coordinate with sample values. AddRecord chooses or creates a group, then InsertRecord places
 * the record in key order.
 */
using System.Collections.Generic;
using Eto;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.UI;
using Bentley.Structural.Ism.Api;
using Command = Rhino.Commands.Command;
using CommandResult = Rhino.Commands.Result;

using ZenviNia.Ifc;
using ZenviNia.Structure;
using ZenviNia.Structure.Results;
using ZenviNia.Structure.Ism;

class SelectionSet
{
	internal List<NamedGroup> Groups = new List<NamedGroup>();
	internal List<string> Names = new List<string>();
	internal List<string> Paths = new List<string>();
	internal string LastName = "";
	internal int SelectedIndex = -1;
	internal SelectionSet(){}
	internal List<string> GetNames()
	{
		List<string> ans = new List<string>();
		int count = Groups.Count;
		for(int i=0; i<count; i++)
			ans.Add(Groups[i].Name);
		return ans;
	}
	internal List<string> GetFullNames()
	{
		List<string> ans = new List<string>();
		int count = Groups.Count;
		for(int i=0; i<count; i++)
		{
			NamedGroup g = Groups[i];
			// Each entry is the group name and its FullPath, joined by a string loaded from
			// embedded resources.
			ans.Add(g.Name + EmbeddedResourceLoader.GetResourceString(31083) + g.FullPath);
		}
		return ans;
	}
	/// <summary>
	/// A case name equal to LastName (compared case-sensitively) reuses the group at SelectedIndex,
	/// when one is selected.
	/// Any other name is looked up case-insensitively, and a group with path "Load_" plus the name
	/// is created if none exists. This always returns true.
	/// </summary>
	internal bool AddRecord(IndexedRecord r, string caseStr)
	{
		NamedGroup g = null;
		// SelectedIndex must be -1 or a valid Groups index, or indexing throws. LastName and
		// SelectedIndex are read here but never updated.
		if(SelectedIndex > -1)
			g = Groups[SelectedIndex];
		if(g == null || string.Compare(LastName, caseStr) != 0)
		{
			g = FindGroup(caseStr);
			if(g == null)
			{
				g = new NamedGroup(caseStr, "Load_" + caseStr);
				Groups.Add(g);
			}
		}
		g.InsertRecord(r);
		return true;
	}
	internal NamedGroup GetOrCreateGroup(string caseID, string groupDescr)
	{
		// When a match exists, groupDescr is ignored and the existing FullPath is kept.
		NamedGroup g = FindGroup(caseID);
		if(g != null)
			return g;
		g = new NamedGroup(caseID, groupDescr);
		Groups.Add(g);
		return g;
	}
	internal NamedGroup FindGroup(string caseID)
	{
		int count = Groups.Count;
		for(int i=0; i<count; i++)
		{
			// The match ignores case and the first match wins, so "dead" finds a group named
			// "Dead".
			if(string.Compare(Groups[i].Name, caseID, true) == 0)
				return Groups[i];
		}
		return null;
	}
}
class NamedGroup
{
	internal List<IndexedRecord> Records;
	internal string FullPath = "";
	internal string Name = "";
	internal List<string> Labels = new List<string>();
	internal List<string> Aliases = new List<string>();
	internal NamedGroup(string caseID, string groupname)
	{
		Name = caseID;
		FullPath = groupname;
		Records = new List<IndexedRecord>();
	}
	internal bool InsertRecord(IndexedRecord i)
	{
		// Scans back to the last record whose Key is not greater than the new one, keeping keys
		// ascending and unique. With keys 2, 5, 9: key 5 replaces index 1, key 7 goes in at index
		// 2, key 1 at index 0.
		int c = Records.Count - 1;
		while(c > -1 && Records[c].Key > i.Key)
			c--;
		if(c >= 0 && Records[c].Key == i.Key)
		{
			Records[c] = i;
			return true;
		}
		Records.Insert(c + 1, i);
		return true;
	}
}
class IndexedRecord
{
	internal int Key;
	internal List<ValueEntry> Entries;
	internal IndexedRecord(int key)
	{
		Key = key;
		Entries = new List<ValueEntry>();
	}
}
class ValueEntry
{
	internal double Coordinate;
	internal List<double> Samples;
	internal ValueEntry(double coordinate, List<double> samples)
	{
		Coordinate = coordinate;
		Samples = samples;
	}
}
