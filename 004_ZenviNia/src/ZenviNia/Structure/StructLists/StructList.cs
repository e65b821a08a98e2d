/*
 * Turns a list definition written as text into a set of element, node, load case or member ids of
 * a structural model, and tests model objects against that set. SplitTokens breaks the text into
 * tokens. ExpandDefinition and ExpandTokens rewrite ranges, steps and references to other lists
 * into a flat expanded text, cached behind the expanded flag, while CompactRanges and JoinIds
 * write ids back in short range form. When every expanded token is an integer the ids are read
 * straight from the text; otherwise Refresh builds a StructListSelector tree, and each element or
 * node is tested by matching tokens built from its id, GUID and property against the selector's
 * names and geometric filters. Expansion must come before ParseSelector, because the selector
 * reads expandedDefinition, and Refresh sets the flags that MatchesElement relies on.
 * StructListResultCache keeps one CheckResult per index, and StructListCollection resolves lists
 * by id or name and builds membership flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Rhino.Geometry;

using ZenviNia.Ifc;

namespace ZenviNia.Structure.StructLists
{
    /// <summary>
    /// A named list of model objects whose members are defined by text. Type says which collection
    /// the ids refer to, and pwf, the model given to the internal constructor, is where
    /// GetTargetObjects, GetIds and ExportToIfcGroup look them up.
    /// </summary>
    public class StructList : StructObj
    {
        /// <summary>
        /// True once ExpandDefinition has run. It is set before the expansion work, so later calls
        /// return expandedDefinition as stored. Anything that changes definition must clear it for
        /// the new text to be expanded, as CompactDefinition does.
        /// </summary>
        internal bool expanded;
        /// <summary>
        /// Raw definition text. SplitTokens reads it: spaces separate tokens, parentheses become
        /// tokens of their own, and quoted text stays one token.
        /// </summary>
        internal string definition;
        private StructListType listType;
        /// <summary>
        /// Built from expandedDefinition by ParseSelector. It stays null until ParseSelector,
        /// Refresh or a StructListResultCache constructor runs, and SelectFromTokens,
        /// SelectByPoints and MatchesElement all call into it.
        /// </summary>
        internal StructListSelector selector;
        /// <summary>
        /// Set by Refresh from HasRestraintFlags. While this is true and the ids are not all
        /// numeric, MatchesElement returns false for every element.
        /// </summary>
        internal bool matchesElements;
        /// <summary>
        /// Set by Refresh from AreIdsNumeric. When true, MatchesElement tests only the element's
        /// wrapped id.
        /// </summary>
        internal bool matchesStructure;
        /// <summary>Key property used to define the type of members/nodes that are members of this list</summary>
        public StructListType Type { get { return listType; } set { listType = value; } }
        /// <summary>Instruction defining the members of this list</summary>
        public string Def { get { return definition; } }
        /// <summary>
        /// Cached output of ExpandDefinition, meaningful only while expanded is true. GetIds,
        /// AreIdsNumeric, ParseSelector and HasRestraintFlags all read it.
        /// </summary>
        internal string expandedDefinition = "";

        /// <summary>Constructor of a new StructList</summary>
        public StructList() : base() { displayColour = System.Drawing.Color.Blue; }
        /// <summary>Constructor of a new StructList</summary>
        /// <param name="id">Unique identification number</param>
        /// <param name="name">Name of the list</param>
        /// <param name="type">Type of objects referenced</param>
        /// <param name="ids">List of ids referenced by this list</param>
        public StructList(int id, string name, StructListType type, List<int> ids) : base(id, name)
        {
            Type = type;
            // Joins the ids into one definition with a separator text between them and none at
            // either end. For example, ids [3, 5, 9] give "3", separator, "5", separator, "9", and
            // an empty list gives an empty definition.
            string def = "";
            if (ids.Count > 0)
                def = ids[0].ToString();
            for (int i = 1; i < ids.Count; i++)
                def += EmbeddedResourceLoader.GetResourceString(19196) + ids[i].ToString();
            definition = def;
            // Left unexpanded so that the first query expands the new text.
            expanded = false;
        }
        /// <summary>Constructor of a new StructList</summary>
        /// <param name="list">StructList to duplicate</param>
        public StructList(StructList list) : base(list)
        {
            // Only the type and the raw definition are copied. expanded stays false and selector
            // stays null, so the copy expands again on first use and needs ParseSelector or
            // Refresh before any selection.
            listType = list.Type;
            definition = list.definition;
        }

        /// <summary>
        /// Creates a list with no model. Calls that reach pwf.modelMain need a model set later:
        /// GetTargetObjects, the non-numeric branch of GetIds, and ExportToIfcGroup.
        /// </summary>
        internal StructList(int id, string name, StructListType type, string def) : this(id, name, type, def, null) { }
        internal StructList(int id, string name, StructListType type, string def, StructureAnalysisModel model) : base(id, name)
        {
            pwf = model;
            listType = type;
            definition = def;
            expandedDefinition = "";
            expanded = false;
            displayColour = System.Drawing.Color.Blue;
        }
        /// <summary>
        /// Reads one text record. getFields splits it into fields, and parseFields checks them and
        /// builds the list; the result has no model set.
        /// </summary>
        internal static StructList Parse(string str)
        {
            return parseFields(getFields(str));
        }
        /// <summary>
        /// Expected fields: 0 carries the list keyword (compared without case), 1 the id, 2 the
        /// name, 3 a StructListType name, and 4, when present, the definition. A null field list or
        /// a different keyword gives null. With exactly four fields the definition is empty.
        /// </summary>
        internal static StructList parseFields(List<string> list)
        {
            if (list == null)
                return null;
            if (string.Compare(FieldKeywords.getToken(list[0]), EmbeddedResourceLoader.GetResourceString(19167), true) != 0)
                return null;
            // Enum.Parse here is case-sensitive and throws for a name that is not a StructListType
            // member, and int.Parse below throws for a non-numeric id. Malformed records therefore
            // raise an exception rather than return null.
            StructListType result = (StructListType)Enum.Parse(typeof(StructListType), list[3]);
            StructList structList;
            if (list.Count < 5)
                structList = new StructList(int.Parse(list[1]), list[2], result, "");
            else
                structList = new StructList(int.Parse(list[1]), list[2], result, list[4]);
            return structList;
        }
        internal bool IsExpanded()
        {
            return expanded;
        }
        internal bool MatchesType(StructListType type)
        {
            return type == listType;
        }
        /// <summary>
        /// Expands if needed, then requires every token of the expanded text to parse as an int.
        /// One non-numeric token gives false, and text with no tokens gives true.
        /// </summary>
        internal bool AreIdsNumeric(StructListCollection lists)
        {
            if (!expanded)
                ExpandDefinition(lists);
            string[] tokens = SplitTokens(expandedDefinition);
            for (int i = 0; i <= tokens.GetUpperBound(0); i++)
            {
                int id;
                if (!int.TryParse(tokens[i], out id))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Resolves ids through GetIds with the model's own list collection, so nested lists
        /// expand. Each id is looked up in the collection that matches listType, and ids with no
        /// object are skipped. MEMBER and any other type give an empty list, and a repeated id
        /// yields its object twice.
        /// </summary>
        internal List<StructObj> GetTargetObjects()
        {
            List<int> ids = GetIds(pwf.modelMain.collectionLists);
            List<StructObj> structObjects = new List<StructObj>();
            switch (listType)
            {
                case StructListType.ELEMENT:
                    foreach (int id in ids)
                        if (pwf.modelMain.collectionElements[id] != null)
                            structObjects.Add(pwf.modelMain.collectionElements[id]);
                    break;
                case StructListType.NODE:
                    foreach (int id in ids)
                        if (pwf.modelMain.collectionNodes[id] != null)
                            structObjects.Add(pwf.modelMain.collectionNodes[id]);
                    break;
                case StructListType.CASE:
                    foreach (int id in ids)
                        if (pwf.modelMain.collectionLoadCases[id] != null)
                            structObjects.Add(pwf.modelMain.collectionLoadCases[id]);
                    break;
            }
            return structObjects;
        }
        /// <summary>
        /// Expands if needed and returns true when the expanded text contains any of ten fixed
        /// texts. The test is a plain substring search, so a fixed text inside a longer token also
        /// counts.
        /// </summary>
        internal bool HasRestraintFlags(StructListCollection lists)
        {
            if (!expanded)
                ExpandDefinition(lists);
            if (expandedDefinition.Contains(EmbeddedResourceLoader.GetResourceString(19078)))
                return true;
            if (expandedDefinition.Contains(EmbeddedResourceLoader.GetResourceString(19081)))
                return true;
            if (expandedDefinition.Contains(EmbeddedResourceLoader.GetResourceString(19392)))
                return true;
            if (expandedDefinition.Contains(EmbeddedResourceLoader.GetResourceString(19411)))
                return true;
            if (expandedDefinition.Contains(EmbeddedResourceLoader.GetResourceString(19414)))
                return true;
            if (expandedDefinition.Contains(EmbeddedResourceLoader.GetResourceString(19383)))
                return true;
            if (expandedDefinition.Contains(EmbeddedResourceLoader.GetResourceString(19386)))
                return true;
            if (expandedDefinition.Contains(EmbeddedResourceLoader.GetResourceString(19391)))
                return true;
            if (expandedDefinition.Contains(EmbeddedResourceLoader.GetResourceString(19347)))
                return true;
            if (expandedDefinition.Contains(EmbeddedResourceLoader.GetResourceString(19350)))
                return true;
            return false;
        }
        /// <summary>
        /// Empties the raw definition but leaves expanded and expandedDefinition as they are.
        /// Cached queries keep answering from the earlier expansion until expanded is cleared.
        /// </summary>
        internal bool NormalizeDefinition()
        {
            definition = "";
            return true;
        }
        internal bool IsValid()
        {
            return true;
        }
        internal string GetDisplayName()
        {
            return Name;
        }
        /// <summary>
        /// Only the empty string counts here; a null definition gives false.
        /// </summary>
        internal bool IsDefinitionEmpty()
        {
            return definition == "";
        }
        /// <summary>
        /// Expands with no list collection, so references to other lists are copied as text instead
        /// of being replaced by their contents, unless an expansion is already cached.
        /// </summary>
        public string expandedDef()
        {
            return GetExpandedDefinition(null);
        }
        /// <summary>
        /// Returns the cached text when present; the lists argument is used only on the first
        /// expansion.
        /// </summary>
        internal string GetExpandedDefinition(StructListCollection lists)
        {
            if (!expanded)
                ExpandDefinition(lists);
            return expandedDefinition;
        }
        /// <summary>
        /// Compares without case. A token longer than two characters matches when its first two
        /// characters equal one of six fixed prefixes. A token longer than one character matches
        /// when its first character equals a fixed one-character prefix. A one-character token
        /// never matches. ExpandTokens copies matching tokens unchanged instead of reading them as
        /// ids.
        /// </summary>
        internal static bool IsStructuralKeyword(string text)
        {
            if (text.Length > 2)
            {
                string prefix = text.Substring(0, 2);
                if (string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(19352), true) == 0 || string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(19359), true) == 0 || string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(21714), true) == 0 || string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(21673), true) == 0 || string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(21762), true) == 0 || string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(21761), true) == 0)
                    return true;
            }
            if (text.Length > 1)
            {
                string first = text.Substring(0, 1);
                if (string.Compare(first, EmbeddedResourceLoader.GetResourceString(22178), true) == 0)
                    return true;
                if (string.Compare(first, EmbeddedResourceLoader.GetResourceString(22183), true) == 0)
                    return true;
                if (string.Compare(first, EmbeddedResourceLoader.GetResourceString(22183), true) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the cached text if already expanded. Setting expanded before the work also stops
        /// loops between lists: when a list is reached again through its own references, the inner
        /// call returns the text built so far instead of recursing without end.
        /// </summary>
        internal string ExpandDefinition(StructListCollection lists)
        {
            if (expanded)
                return expandedDefinition;
            expanded = true;
            // Every expansion starts from this fixed text, and the keyword branch and ExpandTokens
            // append to it.
            expandedDefinition = EmbeddedResourceLoader.GetResourceString(22181);
            // For an empty definition, or one starting with a fixed prefix (compared without case
            // in the current culture), a fixed text is returned. expandedDefinition keeps only its
            // starting text, so in these cases the return value and the cached value differ.
            if (string.IsNullOrEmpty(definition))
                return EmbeddedResourceLoader.GetResourceString(22119);
            if (definition.StartsWith(EmbeddedResourceLoader.GetResourceString(22122), true, CultureInfo.CurrentCulture))
                return EmbeddedResourceLoader.GetResourceString(22119);
            string[] tokens = SplitTokens(definition);
            // Only the first token is checked for this keyword; anywhere else it goes through
            // ExpandTokens like any other token. A definition of spaces alone has no tokens.
            if (tokens.Length > 0 && string.Compare(EmbeddedResourceLoader.GetResourceString(22127), tokens[0], true) == 0)
                expandedDefinition += EmbeddedResourceLoader.GetResourceString(22131);
            // expandLists is true here, but references resolve only when lists is non-null.
            expandedDefinition += ExpandTokens(tokens, true, lists);
            return expandedDefinition;
        }
        /// <summary>
        /// Wraps the id in the same fixed text on both sides and evaluates it as one token. For
        /// example, id 12 becomes fixed text, "12", fixed text, so the selector searches for the
        /// wrapped form rather than the bare digits.
        /// </summary>
        internal CheckResult SelectForId(int id)
        {
            return SelectFromTokens(new string[] { EmbeddedResourceLoader.GetResourceString(22136) + id.ToString() + EmbeddedResourceLoader.GetResourceString(22136) });
        }
        /// <summary>
        /// Needs selector, so ParseSelector or Refresh must have run first.
        /// </summary>
        internal CheckResult SelectFromTokens(string[] tokens)
        {
            return selector.EvaluateIds(tokens);
        }
        /// <summary>
        /// Like SelectFromTokens, but the selector's axis and directional filters also test the
        /// points within the tolerance.
        /// </summary>
        internal CheckResult SelectByPoints(string[] tokens, List<Point3d> points, double tolerance)
        {
            return selector.Evaluate(tokens, points, tolerance);
        }
        /// <summary>
        /// Builds a selector over all tokens of the expanded text, indices 0 to Length - 1. It
        /// reads expandedDefinition directly, so the list must already be expanded. With no tokens
        /// the end index is -1 and the selector gets no filters.
        /// </summary>
        internal bool ParseSelector()
        {
            string[] tokens = SplitTokens(expandedDefinition);
            selector = new StructListSelector(tokens, 0, tokens.Length - 1, pwf);
            return true;
        }
        /// <summary>
        /// Order matters: ExpandDefinition fills expandedDefinition, ParseSelector reads it, and
        /// only then are the two flags computed. Both flag checks find the list already expanded
        /// and reuse the cache. Always returns true.
        /// </summary>
        internal bool Refresh(StructListCollection lists)
        {
            ExpandDefinition(lists);
            ParseSelector();
            matchesElements = HasRestraintFlags(lists);
            // When restraint flags are present, a fixed message is printed through
            // valleBex.printMessage.
            if (matchesElements)
                valleBex.printMessage(EmbeddedResourceLoader.GetResourceString(20497));
            matchesStructure = AreIdsNumeric(lists);
            return true;
        }
        /// <summary>
        /// Only ELEMENT lists can match. A numeric list tests just the wrapped id, and a list with
        /// restraint flags matches nothing here; otherwise five tokens are tried at once. Only
        /// CheckResult.Match counts, so Excluded and Unknown both give false. Relies on
        /// matchesStructure, matchesElements and selector as set by Refresh.
        /// </summary>
        internal bool MatchesElement(ZenviNia.Structure.Elements.StructElem element)
        {
            if (Type != StructListType.ELEMENT)
                return false;
            if (matchesStructure)
                return selector.EvaluateIds(new string[] { EmbeddedResourceLoader.GetResourceString(20902) + element.Id.ToString() + EmbeddedResourceLoader.GetResourceString(20902) }) == CheckResult.Match;
            if (matchesElements)
                return false;
            // The prefix of the fourth token is one of two fixed texts, chosen by whether the
            // element has an IFC local placement.
            string name = EmbeddedResourceLoader.GetResourceString(20906);
            if (element.HasIfcLocalPlacement())
                name = EmbeddedResourceLoader.GetResourceString(20869);
            // The tokens are: the wrapped id, the prefixed GUID, the prefixed property id, the
            // property id with the placement-dependent prefix, and one fixed token. A name match
            // on any one of them is enough for the selector to return Match.
            string[] strArray = new string[]
            {
                EmbeddedResourceLoader.GetResourceString(20902) + element.Id.ToString() + EmbeddedResourceLoader.GetResourceString(20902),
                EmbeddedResourceLoader.GetResourceString(21280) + element.GUID.ToString() + EmbeddedResourceLoader.GetResourceString(20902),
                EmbeddedResourceLoader.GetResourceString(21287) + element.PropertyId.ToString() + EmbeddedResourceLoader.GetResourceString(20902),
                EmbeddedResourceLoader.GetResourceString(20902) + name + element.PropertyId.ToString() + EmbeddedResourceLoader.GetResourceString(20902),
                EmbeddedResourceLoader.GetResourceString(21252)
            };
            return selector.EvaluateIds(strArray) == CheckResult.Match;
        }
        /// <summary>
        /// Scans forward from start + 1, counting nested open tokens, and returns the index of the
        /// close token at depth zero; open and close are two fixed texts. For tokens O a O b C C
        /// with start 0, depth rises to 1 at index 2 and falls back at index 4, so index 5 is
        /// returned. With no matching close the result is tokens.Length, one past the end.
        /// </summary>
        internal static int FindClosingParenthesis(string[] tokens, int start)
        {
            int depth = 0;
            string open = EmbeddedResourceLoader.GetResourceString(23749);
            string close = EmbeddedResourceLoader.GetResourceString(23755);
            int i;
            for (i = start + 1; i <= tokens.GetUpperBound(0); ++i)
            {
                if (string.Compare(tokens[i], open, true) == 0)
                    ++depth;
                if (string.Compare(tokens[i], close, true) == 0)
                {
                    if (depth == 0)
                        return i;
                    --depth;
                }
            }
            return i;
        }
        /// <summary>
        /// Expands any text against the model's list collection and caches nothing; model must be
        /// non-null.
        /// </summary>
        internal static string ExpandText(string text, bool expandLists, StructureAnalysisModel model)
        {
            return ExpandTokens(SplitTokens(text), expandLists, model.modelMain.collectionLists);
        }
        /// <summary>
        /// Rewrites the definition in range form and clears expanded, so the next query expands the
        /// new text.
        /// </summary>
        internal bool CompactDefinition()
        {
            definition = CompactRanges(definition);
            expanded = false;
            return true;
        }
        /// <summary>
        /// Walks the tokens once, writing each result after a separator text, so the output both
        /// starts and ends with that separator. Tokens are dropped without notice when they are
        /// empty, or when they are not special tokens, list names, keywords or prefix-plus-number
        /// references. A reference followed by the range token and another reference expands to
        /// every id between them, optionally with a step token and a number after that.
        /// </summary>
        internal static string ExpandTokens(string[] tokens, bool expandLists, StructListCollection lists)
        {
            int last = tokens.GetUpperBound(0);
            string result = EmbeddedResourceLoader.GetResourceString(23769);
            bool inGroup = false;
            bool closeGroup = false;
            for (int i = 0; i <= last; ++i)
            {
                string token = tokens[i];
                if (string.IsNullOrEmpty(token))
                    continue;
                // Four fixed tokens, and the keywords further down, are copied unchanged with a
                // separator in front.
                if (string.Compare(token, EmbeddedResourceLoader.GetResourceString(23718), true) == 0)
                    result = result + EmbeddedResourceLoader.GetResourceString(23769) + token;
                else if (string.Compare(token, EmbeddedResourceLoader.GetResourceString(23684), true) == 0)
                {
                    // The group-opening token writes a marker and sets inGroup. If the token two
                    // places ahead is a given text, closeGroup is also set and a second marker is
                    // written. Both flags are cleared after the next plain reference, and the
                    // closing text is added then only if closeGroup was set.
                    result += EmbeddedResourceLoader.GetResourceString(23703);
                    inGroup = true;
                    if (i + 2 <= last && string.Compare(tokens[i + 2], EmbeddedResourceLoader.GetResourceString(23704), true) == 0)
                    {
                        closeGroup = true;
                        result += EmbeddedResourceLoader.GetResourceString(23634);
                    }
                }
                else if (string.Compare(token, EmbeddedResourceLoader.GetResourceString(23633), true) == 0)
                    result = result + EmbeddedResourceLoader.GetResourceString(23769) + token;
                else if (string.Compare(token, EmbeddedResourceLoader.GetResourceString(23637), true) == 0)
                    result = result + EmbeddedResourceLoader.GetResourceString(23769) + token;
                else if (token.StartsWith(EmbeddedResourceLoader.GetResourceString(23260)))
                {
                    // A token with this prefix is a list name. With a collection, its first and
                    // last characters are dropped, the list is looked up by that name, and its
                    // expansion is written between two bracket texts; an unknown name adds
                    // nothing. Without a collection the token is copied as it is.
                    if (expandLists && lists != null)
                    {
                        StructList byName = lists.getByName(token.Substring(1, token.Length - 2));
                        if (byName != null)
                            result = result + EmbeddedResourceLoader.GetResourceString(23105) + byName.ExpandDefinition(lists) + EmbeddedResourceLoader.GetResourceString(23113);
                    }
                    else
                        result = result + EmbeddedResourceLoader.GetResourceString(23769) + token;
                }
                else if (IsStructuralKeyword(token))
                    result = result + EmbeddedResourceLoader.GetResourceString(23769) + token;
                else
                {
                    // A token that does not split into a prefix and an integer is skipped.
                    CellReference reference = ParseCellReference(token);
                    if (reference == null)
                        continue;
                    int skip = 0;
                    int end = reference.index;
                    int step = 1;
                    // Range form: this reference, the range token, then a second reference. Only
                    // the second reference's index is used, so the range keeps the first prefix;
                    // for example, E1, range token, X4 yields E1 E2 E3 E4.
                    if (i + 2 <= last && string.Compare(tokens[i + 1], EmbeddedResourceLoader.GetResourceString(23126), true) == 0 && ParseCellReference(tokens[i + 2]) != null)
                    {
                        // An optional step follows as the step token and a number. For example,
                        // E1, range, E9, step token, 3 yields E1 E4 E7, and skip reaches 4 so all
                        // five tokens are consumed.
                        if (i + 4 <= last && string.Compare(tokens[i + 3], EmbeddedResourceLoader.GetResourceString(23134), true) == 0)
                        {
                            // The step comes from the text as it stands. A step of 0 writes only
                            // the start reference, and a negative step counts down to the end.
                            step = int.Parse(tokens[i + 4]);
                            skip += 2;
                        }
                        end = ParseCellReference(tokens[i + 2]).index;
                        skip += 2;
                    }
                    // Moves past the range tokens already used; the loop's own increment then
                    // steps to the next token.
                    i += skip;
                    // References with this prefix are ids of other lists. They are expanded
                    // recursively and wrapped in brackets, not copied as ids.
                    // Without the lists they are copied as ids, and an unknown id adds nothing.
                    if (expandLists && lists != null && string.Compare(reference.prefix, EmbeddedResourceLoader.GetResourceString(8325), true) == 0)
                    {
                        if (step == 0)
                        {
                            if (lists[reference.index] != null)
                                result = result + EmbeddedResourceLoader.GetResourceString(23105) + lists[reference.index].ExpandDefinition(lists) + EmbeddedResourceLoader.GetResourceString(23113);
                        }
                        else
                        {
                            // A positive step runs up to end and a negative one runs down to it. A
                            // start already past the end in the step's direction writes nothing,
                            // and list ids with no list are skipped.
                            for (int id = reference.index; step > 0 ? id <= end : id >= end; id += step)
                                if (lists[id] != null)
                                    result = result + EmbeddedResourceLoader.GetResourceString(23105) + lists[id].ExpandDefinition(lists) + EmbeddedResourceLoader.GetResourceString(23113);
                        }
                    }
                    else
                    {
                        if (step == 0)
                            result = result + EmbeddedResourceLoader.GetResourceString(23769) + reference.prefix + reference.index.ToString();
                        else
                        {
                            // Plain ids are written whether or not an object with that id exists.
                            // For example, N3, range, N1 with step -1 gives N3 N2 N1.
                            for (int id = reference.index; step > 0 ? id <= end : id >= end; id += step)
                                result = result + EmbeddedResourceLoader.GetResourceString(23769) + reference.prefix + id.ToString();
                        }
                        // A group opened earlier closes after this first plain reference; list
                        // references in the branch above leave the group open.
                        if (inGroup)
                        {
                            if (closeGroup)
                                result += EmbeddedResourceLoader.GetResourceString(8333);
                            closeGroup = false;
                            inGroup = false;
                        }
                    }
                }
            }
            // Final separator, so the output ends with one.
            result += EmbeddedResourceLoader.GetResourceString(23769);
            return result;
        }
        /// <summary>
        /// A token that starts with a fixed prefix and names an existing list is replaced by a
        /// token built from that list's id between two fixed texts. Every other token, including
        /// unknown names, is copied, and each written token is followed by a separator. Replace
        /// removes every occurrence of the prefix in the token, not just the first. lists must be
        /// non-null once such a token appears.
        /// </summary>
        internal static string FormatIdentifiers(string text, StructListCollection lists)
        {
            string[] strArray = SplitTokens(text);
            string result = "";
            for (int i = 0; i <= strArray.GetUpperBound(0); ++i)
            {
                string s = strArray[i];
                if (string.IsNullOrEmpty(s))
                    continue;
                if (s.StartsWith(EmbeddedResourceLoader.GetResourceString(8249)))
                {
                    StructList byName = lists.getByName(s.Replace(EmbeddedResourceLoader.GetResourceString(8249), ""));
                    if (byName != null)
                    {
                        result = result + EmbeddedResourceLoader.GetResourceString(8192) + byName.Id.ToString() + EmbeddedResourceLoader.GetResourceString(8223);
                        continue;
                    }
                }
                result = result + s + EmbeddedResourceLoader.GetResourceString(8223);
            }
            return result;
        }
        /// <summary>
        /// Maps in the opposite direction to FormatIdentifiers. A token starting with a fixed
        /// prefix is read as a list id from its second character on, and an existing list is
        /// written as its display name between two fixed texts. int.Parse throws when the rest is
        /// not an integer, and a missing list leaves the token copied. Each token is followed by a
        /// separator.
        /// </summary>
        internal static string FormatIndexed(string text, StructListCollection lists)
        {
            string[] strArray = SplitTokens(text);
            string result = "";
            for (int i = 0; i <= strArray.GetUpperBound(0); ++i)
            {
                string s = strArray[i];
                if (string.IsNullOrEmpty(s))
                    continue;
                if (s.StartsWith(EmbeddedResourceLoader.GetResourceString(8683)))
                {
                    StructList structList = lists[int.Parse(s.Substring(1))];
                    if (structList != null)
                    {
                        result = result + EmbeddedResourceLoader.GetResourceString(8681) + structList.GetDisplayName() + EmbeddedResourceLoader.GetResourceString(8687);
                        continue;
                    }
                }
                result = result + s + EmbeddedResourceLoader.GetResourceString(8689);
            }
            return result;
        }
        /// <summary>
        /// Only MEMBER lists gather anything. Their ids come from GetIds with no collection, so
        /// nested list references resolve only if an expansion is already cached. Each id is looked
        /// up among the model's elements, and the element's IFC structural member is taken when
        /// set. If none is found no group is added; otherwise one IfcGroup named after this list is
        /// added to the model.
        /// </summary>
        internal void ExportToIfcGroup(IfcStructuralAnalysisModel model)
        {
            List<IfcStructuralMember> ifcStructuralMemberList = new List<IfcStructuralMember>();
            if (listType == StructListType.MEMBER)
            {
                foreach (int id in GetIds(null))
                {
                    ZenviNia.Structure.Elements.StructElem e = pwf.modelMain.collectionElements[id];
                    if (e != null && e.ifcStructuralMember != null)
                        ifcStructuralMemberList.Add(e.ifcStructuralMember);
                }
            }
            if (ifcStructuralMemberList.Count <= 0)
                return;
            model.AddRelated(new IfcGroup((IEnumerable<IfcObjectDefinition>)ifcStructuralMemberList)
            {
                Name = Name
            });
        }
        /// <summary>
        /// Scans character by character. A space ends a token, and each parenthesis flushes the
        /// pending text and becomes a token of its own, written as a fixed text. A quoted run
        /// becomes one token framed by a fixed text on both sides and keeps its spaces; an unclosed
        /// quote runs to the end. Only the space character separates, so tabs stay inside tokens.
        /// For a (b c) the result is a, open token, b, c, close token, and empty input gives an
        /// empty array.
        /// </summary>
        internal static string[] SplitTokens(string s)
        {
            string item = "";
            ArrayList arrayList = new ArrayList();
            for (int index = 0; index < s.Length; ++index)
            {
                switch (s[index])
                {
                    case '(':
                        if (item != "")
                            arrayList.Add(item);
                        arrayList.Add(EmbeddedResourceLoader.GetResourceString(8702));
                        item = "";
                        continue;
                    case ')':
                        if (item != "")
                            arrayList.Add(item);
                        arrayList.Add(EmbeddedResourceLoader.GetResourceString(8644));
                        item = "";
                        continue;
                    case '"':
                        ++index;
                        item = EmbeddedResourceLoader.GetResourceString(8650);
                        while (index < s.Length && s[index] != '"')
                            item += s[index++].ToString();
                        arrayList.Add(item + EmbeddedResourceLoader.GetResourceString(8650));
                        item = "";
                        continue;
                    case ' ':
                        if (item != "")
                            arrayList.Add(item);
                        item = "";
                        continue;
                    default:
                        item += s[index].ToString();
                        continue;
                }
            }
            if (item != "")
                arrayList.Add(item);
            return (string[])arrayList.ToArray(typeof(string));
        }
        /// <summary>
        /// Rewrites runs of at least four references that share a prefix and a constant positive
        /// step as first, range text, last, adding the step text and step when the step is not 1.
        /// Shorter runs are written one by one. Such references are normalised, so E01 is written
        /// E1, and other tokens are copied. Each token is followed by a separator.
        /// </summary>
        internal static string CompactRanges(string text)
        {
            string[] tokens = SplitTokens(text);
            string result = "";
            int last = tokens.GetUpperBound(0);
            int i = 0;
            // Runs only while four tokens remain from i. Unless a run has already consumed them,
            // the last three tokens are copied verbatim by the tail loop.
            for (; i <= last - 3; ++i)
            {
                CellReference first = ParseCellReference(tokens[i]);
                if (first == null)
                {
                    result = result + tokens[i] + EmbeddedResourceLoader.GetResourceString(8491);
                    continue;
                }
                CellReference fourth = ParseCellReference(tokens[i + 3]);
                // The fourth, third and second references are parsed in that order, each only when
                // the one after it exists and shares the first prefix, so a null second covers
                // every break in the chain.
                CellReference third = fourth == null || string.Compare(first.prefix, fourth.prefix, true) != 0 ? null : ParseCellReference(tokens[i + 2]);
                CellReference second = third == null || string.Compare(first.prefix, third.prefix, true) != 0 ? null : ParseCellReference(tokens[i + 1]);
                if (second == null || string.Compare(first.prefix, second.prefix, true) != 0)
                {
                    result = result + first.prefix + first.index.ToString() + EmbeddedResourceLoader.GetResourceString(8491);
                    continue;
                }
                // Example: for E1 E2 E3 E4 E5 X the step is 1. The inner loop extends end to 5 and
                // stops at X, and the output is E1, range text, E5. i is then stepped back so the
                // outer increment lands on X.
                int step = second.index - first.index;
                if (step > 0 && third.index - second.index == step && fourth.index - third.index == step)
                {
                    int end = fourth.index;
                    for (i += 4; i <= last; ++i)
                    {
                        CellReference next = ParseCellReference(tokens[i]);
                        if (next == null || string.Compare(next.prefix, first.prefix, true) != 0 || next.index - end != step)
                            break;
                        end = next.index;
                    }
                    result = result + first.prefix + first.index.ToString() + EmbeddedResourceLoader.GetResourceString(8491);
                    --i;
                    result = result + EmbeddedResourceLoader.GetResourceString(8495) + first.prefix + end.ToString() + EmbeddedResourceLoader.GetResourceString(8491);
                    if (step != 1)
                        result = result + EmbeddedResourceLoader.GetResourceString(8497) + step.ToString() + EmbeddedResourceLoader.GetResourceString(8491);
                }
                else
                    result = result + first.prefix + first.index.ToString() + EmbeddedResourceLoader.GetResourceString(8491);
            }
            for (; i <= last; ++i)
                result = result + tokens[i] + EmbeddedResourceLoader.GetResourceString(8491);
            return result;
        }
        /// <summary>
        /// Numeric path: every token of the expanded text that parses as an int is taken, in order
        /// and with repeats, and tokens equal to either of two fixed texts (compared with case) are
        /// skipped. Any other token abandons this path and clears what was gathered. It then runs
        /// Refresh and tests every element or node from 1 to Last of the model's collection
        /// instead. Other list types with non-numeric text return an empty list.
        /// </summary>
        internal List<int> GetIds(StructListCollection lists)
        {
            List<int> intList = new List<int>();
            if (!expanded)
                ExpandDefinition(lists);
            string[] singles = SplitTokens(expandedDefinition);
            bool flag = true;
            for (int index = 0; index <= singles.GetUpperBound(0); ++index)
            {
                string s = singles[index];
                int result;
                if (!int.TryParse(s, out result))
                {
                    if (string.Compare(s, EmbeddedResourceLoader.GetResourceString(8883)) == 0 || string.Compare(s, EmbeddedResourceLoader.GetResourceString(9155)) == 0)
                        continue;
                    flag = false;
                    intList.Clear();
                    break;
                }
                intList.Add(result);
            }
            if (flag)
                return intList;
            Refresh(lists);
            if (Type == StructListType.ELEMENT)
            {
                // Elements are tested with MatchesElement, which uses the flags and selector that
                // Refresh has just set.
                int last = pwf.modelMain.collectionElements.Last;
                for (int index = 1; index <= last; ++index)
                {
                    ZenviNia.Structure.Elements.StructElem structElem = pwf.modelMain.collectionElements[index];
                    if (structElem != null && MatchesElement(structElem))
                        intList.Add(index);
                }
            }
            else if (Type == StructListType.NODE)
            {
                int last = pwf.modelMain.collectionNodes.Last;
                for (int index = 1; index <= last; ++index)
                {
                    // Nodes are tested only by their wrapped id, through SelectForId.
                    if (pwf.modelMain.collectionNodes[index] != null && SelectForId(index) == CheckResult.Match)
                        intList.Add(index);
                }
            }
            return intList;
        }
        /// <summary>
        /// Moves leading characters into prefix one at a time until the rest parses as an int. N12
        /// gives (N, 12), 12 gives (empty, 12), and E1E2 gives (E1E, 2). AB and the empty string
        /// give null. int.TryParse accepts a sign, so N-3 gives (N, -3).
        /// </summary>
        internal static CellReference ParseCellReference(string text)
        {
            string remainder = text;
            string prefix = "";
            int index;
            while (!int.TryParse(remainder, out index))
            {
                if (remainder.Length <= 1)
                    return null;
                prefix += remainder.Substring(0, 1);
                remainder = remainder.Substring(1, remainder.Length - 1);
            }
            return new CellReference(prefix, index);
        }
        /// <summary>
        /// Sorts the caller's list in place, then writes runs of consecutive ids as first, range
        /// text, last, with a separator text between the rest. For example, [1, 2, 3, 7] gives 1,
        /// range text, 3, separator, 7, and [2, 2] gives 2, separator, 2. A previous of 0 marks the
        /// start, so the first id is written with no separator.
        /// </summary>
        internal string JoinIds(List<int> ids)
        {
            ids.Sort();
            string result = "";
            int previous = 0;
            int count = 0;
            foreach (int id in ids)
            {
                if (previous == 0)
                {
                    result += id.ToString();
                    count++;
                    previous = id;
                    continue;
                }
                if (id - 1 == previous)
                {
                    count++;
                    previous = id;
                    continue;
                }
                if (count > 1)
                    result = result + EmbeddedResourceLoader.GetResourceString(9116) + previous.ToString() + EmbeddedResourceLoader.GetResourceString(9058) + id.ToString();
                else
                    result = result + EmbeddedResourceLoader.GetResourceString(9058) + id.ToString();
                count = 1;
                previous = id;
            }
            if (count > 1)
                result = result + EmbeddedResourceLoader.GetResourceString(9116) + previous.ToString();
            return result;
        }

        /// <summary>
        /// A tree of filters read from a range of tokens. Its own filters are excludedNames, a text
        /// that collects unrecognised tokens for substring search, plus axis and directional
        /// filters tied to node positions. negatedSelector holds the operands of the negation
        /// operator, and nextSelector holds the tokens after them.
        /// </summary>
        internal class StructListSelector
        {
            internal StructListSelector negatedSelector;
            internal StructListSelector nextSelector;
            /// <summary>
            /// Starting name text. Unrecognised tokens are appended to it, and the name checks in
            /// Evaluate and EvaluateIds search it.
            /// </summary>
            internal string excludedNames = EmbeddedResourceLoader.GetResourceString(19133);
            internal List<CartesianAxisFilter> pointFilters = new List<CartesianAxisFilter>();
            internal List<DirectionalFilter> directionalFilters = new List<DirectionalFilter>();

            /// <summary>
            /// Scans start to end - 1 for the operator token, so an operator in the last position
            /// is not seen. At the first operator, the tokens before it become this selector's
            /// filters and the operands after it become negated. For tokens A, OP, B, C this gives
            /// name A here, B negated, and C in the chained selector. Without an operator, all
            /// tokens from start to end become filters here. A null token array keeps only the
            /// starting name text.
            /// </summary>
            internal StructListSelector(string[] tokens, int start, int end, StructureAnalysisModel model)
            {
                bool hasOperator = false;
                if (tokens == null)
                {
                    excludedNames = EmbeddedResourceLoader.GetResourceString(19133);
                    return;
                }
                int count = tokens.Length;
                for (int i = start; i < end; i++)
                {
                    if (string.Compare(EmbeddedResourceLoader.GetResourceString(19077), tokens[i], true) != 0)
                        continue;
                    hasOperator = true;
                    AddFilters(tokens, start, i - 1, model);
                    while (i <= end && string.Compare(EmbeddedResourceLoader.GetResourceString(19077), tokens[i], true) == 0)
                    {
                        // If the operator is followed by the group-opening text, everything up to
                        // the matching close is negated; otherwise only the next token is.
                        // Consecutive operators all add to the same negated selector.
                        if (i + 1 < count && tokens[i + 1] == EmbeddedResourceLoader.GetResourceString(19090))
                        {
                            int close = StructList.FindClosingParenthesis(tokens, i + 1);
                            AddNegatedFilters(tokens, i + 2, close - 1, model);
                            i = close + 1;
                            if (i < end)
                                continue;
                            break;
                        }
                        i++;
                        AddNegatedFilters(tokens, i, i, model);
                        i++;
                    }
                    // The chained selector takes what follows the negated operand, with any later
                    // operators.
                    nextSelector = new StructListSelector(tokens, i, end, model);
                    break;
                }
                if (!hasOperator)
                    AddFilters(tokens, start, end, model);
            }
            /// <summary>
            /// Each token becomes a directional filter if it parses as one, else an axis filter,
            /// else its text is appended to excludedNames followed by a separator text. Both
            /// parsers need the named node to exist in model, so a token naming a missing node ends
            /// up as name text. model must be non-null.
            /// </summary>
            internal bool AddFilters(string[] tokens, int start, int end, StructureAnalysisModel model)
            {
                for (int i = start; i <= end; i++)
                {
                    string token = tokens[i];
                    DirectionalFilter directionalFilter = null;
                    if (DirectionalFilter.TryParse(token, model, out directionalFilter))
                    {
                        directionalFilters.Add(directionalFilter);
                        continue;
                    }
                    CartesianAxisFilter axisFilter = null;
                    if (CartesianAxisFilter.TryParse(token, model, out axisFilter))
                    {
                        pointFilters.Add(axisFilter);
                        continue;
                    }
                    excludedNames = excludedNames + token + EmbeddedResourceLoader.GetResourceString(19420);
                }
                return true;
            }
            /// <summary>
            /// The first call builds negatedSelector from the range with full operator parsing.
            /// Later calls add each token's filter or name directly to that selector without
            /// looking for operators, and separate name text with a different fixed text.
            /// </summary>
            internal bool AddNegatedFilters(string[] tokens, int start, int end, StructureAnalysisModel model)
            {
                if (negatedSelector == null)
                {
                    negatedSelector = new StructListSelector(tokens, start, end, model);
                    return true;
                }
                for (int i = start; i <= end; i++)
                {
                    string token = tokens[i];
                    DirectionalFilter directionalFilter = null;
                    if (DirectionalFilter.TryParse(token, model, out directionalFilter))
                    {
                        negatedSelector.directionalFilters.Add(directionalFilter);
                        continue;
                    }
                    CartesianAxisFilter axisFilter = null;
                    if (CartesianAxisFilter.TryParse(token, model, out axisFilter))
                    {
                        negatedSelector.pointFilters.Add(axisFilter);
                        continue;
                    }
                    negatedSelector.excludedNames = negatedSelector.excludedNames + token + EmbeddedResourceLoader.GetResourceString(19366);
                }
                return true;
            }
            /// <summary>
            /// The chained selector goes first, and its Match or Excluded decides. Next, a Match
            /// from the negated selector excludes. Then names, axis filters and directional filters
            /// are tried, and anything left is Unknown. An Unknown from the chain therefore falls
            /// through to this selector's own tests.
            /// </summary>
            internal CheckResult Evaluate(string[] tokens, List<Point3d> points, double tolerance)
            {
                if (nextSelector != null)
                {
                    CheckResult result = nextSelector.Evaluate(tokens, points, tolerance);
                    if (result == CheckResult.Match)
                        return CheckResult.Match;
                    if (result == CheckResult.Excluded)
                        return CheckResult.Excluded;
                }
                if (negatedSelector != null && negatedSelector.Evaluate(tokens, points, tolerance) == CheckResult.Match)
                    return CheckResult.Excluded;
                if (excludedNames == null)
                    return CheckResult.Unknown;
                // A name match is a case-insensitive substring search of excludedNames for each
                // token, so a token can match inside a longer entry. The fixed-text check sits
                // inside the loop and is reached only when there is at least one token.
                for (int i = 0; i < tokens.Length; i++)
                {
                    if (0 <= excludedNames.IndexOf(EmbeddedResourceLoader.GetResourceString(19379), StringComparison.InvariantCultureIgnoreCase))
                        return CheckResult.Match;
                    if (0 <= excludedNames.IndexOf(tokens[i], StringComparison.InvariantCultureIgnoreCase))
                        return CheckResult.Match;
                }
                // A filter matches only when every point is strictly within tolerance on its axis,
                // so an empty point list matches on the first filter.
                for (int i = 0; i < pointFilters.Count; i++)
                {
                    bool allNear = true;
                    for (int j = 0; j < points.Count; j++)
                    {
                        if (!pointFilters[i].IsNear(points[j], tolerance))
                            allNear = false;
                    }
                    if (allNear)
                        return CheckResult.Match;
                }
                // Directional filters use the same every-point rule, after all axis filters have
                // failed.
                for (int i = 0; i < directionalFilters.Count; i++)
                {
                    bool allNear = true;
                    for (int j = 0; j < points.Count; j++)
                    {
                        if (!directionalFilters[i].IsNear(points[j], tolerance))
                            allNear = false;
                    }
                    if (allNear)
                        return CheckResult.Match;
                }
                return CheckResult.Unknown;
            }
            /// <summary>
            /// Uses the same order as Evaluate, but only names are checked here; axis and
            /// directional filters are ignored.
            /// </summary>
            internal CheckResult EvaluateIds(string[] tokens)
            {
                if (nextSelector != null)
                {
                    CheckResult result = nextSelector.EvaluateIds(tokens);
                    if (result == CheckResult.Match)
                        return CheckResult.Match;
                    if (result == CheckResult.Excluded)
                        return CheckResult.Excluded;
                }
                if (negatedSelector != null && negatedSelector.EvaluateIds(tokens) == CheckResult.Match)
                    return CheckResult.Excluded;
                if (excludedNames == null)
                    return CheckResult.Unknown;
                for (int i = 0; i < tokens.Length; i++)
                {
                    if (0 <= excludedNames.IndexOf(EmbeddedResourceLoader.GetResourceString(19332), StringComparison.InvariantCultureIgnoreCase))
                        return CheckResult.Match;
                    if (0 <= excludedNames.IndexOf(tokens[i], StringComparison.InvariantCultureIgnoreCase))
                        return CheckResult.Match;
                }
                return CheckResult.Unknown;
            }

            /// <summary>
            /// Holds one coordinate axis and a node's position, and accepts a point whose
            /// coordinate on that axis is near the node's.
            /// </summary>
            internal class CartesianAxisFilter
            {
                internal CARTAXIS axis;
                internal Point3d point;

                /// <summary>
                /// The node id is everything after the axis prefix, and the node must exist in the
                /// model. The axis is chosen by the first character for X and by the first two
                /// characters for Y and Z.
                /// </summary>
                internal static bool TryParse(string text, StructureAnalysisModel model, out CartesianAxisFilter filter)
                {
                    filter = null;
                    if (text.Length < 1)
                        return false;
                    int nodeId;
                    // The prefix is one character when the first character matches the X text,
                    // else two. For an X-prefixed text with 12 after it, node 12 is looked up.
                    // Shorter texts fail at the length check or the int parse, and the node must
                    // exist before the axis is chosen.
                    int prefix = string.Compare(text.Substring(0, 1), EmbeddedResourceLoader.GetResourceString(19070), true) == 0 ? 1 : 2;
                    if (text.Length < prefix || !int.TryParse(text.Substring(prefix), out nodeId))
                        return false;
                    StructNode node = model.modelMain.collectionNodes[nodeId];
                    if (node == null)
                        return false;
                    if (string.Compare(text.Substring(0, 1), EmbeddedResourceLoader.GetResourceString(19070), true) == 0)
                    {
                        filter = new CartesianAxisFilter(CARTAXIS.X, node.Position);
                        return true;
                    }
                    if (string.Compare(text.Substring(0, 2), EmbeddedResourceLoader.GetResourceString(19022), true) == 0)
                    {
                        filter = new CartesianAxisFilter(CARTAXIS.Y, node.Position);
                        return true;
                    }
                    if (string.Compare(text.Substring(0, 2), EmbeddedResourceLoader.GetResourceString(21928), true) == 0)
                    {
                        filter = new CartesianAxisFilter(CARTAXIS.Z, node.Position);
                        return true;
                    }
                    return false;
                }
                internal CartesianAxisFilter(CARTAXIS axis, Point3d point)
                {
                    this.axis = axis;
                    this.point = new Point3d(point.X, point.Y, point.Z);
                }
                /// <summary>
                /// Compares one coordinate only, strictly. For example, point.X 5, p.X 5.3 and
                /// tolerance 0.5 give true, while a tolerance of 0 never matches.
                /// </summary>
                internal bool IsNear(Point3d p, double tolerance)
                {
                    if (axis == CARTAXIS.X)
                        return Math.Abs(point.X - p.X) < tolerance;
                    if (axis == CARTAXIS.Y)
                        return Math.Abs(point.Y - p.Y) < tolerance;
                    return Math.Abs(point.Z - p.Z) < tolerance;
                }
            }

            /// <summary>
            /// Works like CartesianAxisFilter but always uses a two-character prefix, and accepts
            /// two different prefix texts for each axis.
            /// </summary>
            internal class DirectionalFilter
            {
                internal AxisDirection direction;
                internal Point3d point;

                /// <summary>
                /// Everything after the first two characters must be an int naming an existing
                /// node. The prefix is checked only after that, and an unknown prefix gives false.
                /// </summary>
                internal static bool TryParse(string text, StructureAnalysisModel model, out DirectionalFilter filter)
                {
                    filter = null;
                    if (text.Length < 2)
                        return false;
                    int nodeId;
                    if (!int.TryParse(text.Substring(2), out nodeId))
                        return false;
                    StructNode node = model.modelMain.collectionNodes[nodeId];
                    if (node == null)
                        return false;
                    string prefix = text.Substring(0, 2);
                    if (string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(21892), true) == 0 || string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(21897), true) == 0)
                    {
                        filter = new DirectionalFilter(AxisDirection.Z, node.Position);
                        return true;
                    }
                    if (string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(22276), true) == 0 || string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(22283), true) == 0)
                    {
                        filter = new DirectionalFilter(AxisDirection.X, node.Position);
                        return true;
                    }
                    if (string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(20677), true) == 0 || string.Compare(prefix, EmbeddedResourceLoader.GetResourceString(20680), true) == 0)
                    {
                        filter = new DirectionalFilter(AxisDirection.Y, node.Position);
                        return true;
                    }
                    return false;
                }
                internal DirectionalFilter(AxisDirection direction, Point3d point)
                {
                    this.point = point;
                    this.direction = direction;
                }
                /// <summary>
                /// Compares the chosen coordinate strictly; a direction outside the three enum
                /// members gives false.
                /// </summary>
                internal bool IsNear(Point3d p, double tolerance)
                {
                    if (direction == AxisDirection.Z)
                        return Math.Abs(p.Z - point.Z) < tolerance;
                    if (direction == AxisDirection.X)
                        return Math.Abs(p.X - point.X) < tolerance;
                    if (direction == AxisDirection.Y)
                        return Math.Abs(p.Y - point.Y) < tolerance;
                    return false;
                }
            }

            /// <summary>
            /// Z is listed first, so default(AxisDirection) is Z.
            /// </summary>
            public enum AxisDirection { Z, X, Y }
        }

        /// <summary>
        /// Caches one result per index for one list's selector. The constructor fills every slot
        /// with Excluded, and Resize marks an index Match. Slots added when the array grows start
        /// as Unknown, the enum's default, and only those are evaluated on demand.
        /// </summary>
        internal class StructListResultCache
        {
            internal StructList structList;
            internal int maxIndex;
            internal CheckResult[] results = new CheckResult[0];

            /// <summary>
            /// ParseSelector reads the cached expansion, so the list must already be expanded. A
            /// null list gives a cache that never evaluates anything.
            /// </summary>
            internal StructListResultCache(StructList list, int size)
            {
                structList = list;
                if (structList != null)
                    structList.ParseSelector();
                // size + 1 slots, so indices 0 to size are valid.
                results = new CheckResult[size + 1];
                maxIndex = size;
                Initialize();
            }
            /// <summary>
            /// When index is past maxIndex, the array grows to index * 1.2 + 1 slots; for example,
            /// index 10 gives 13 slots and maxIndex 12, with old slots kept and new ones Unknown. A
            /// positive index is then marked Match, while 0 and negative indices only trigger the
            /// size check.
            /// </summary>
            internal void Resize(int index)
            {
                if (index > maxIndex)
                {
                    CheckResult[] resized = new CheckResult[(int)(index * 1.2) + 1];
                    Array.Copy(results, resized, maxIndex + 1);
                    results = resized;
                    maxIndex = resized.Length - 1;
                }
                if (index > 0)
                    results[index] = CheckResult.Match;
            }
            internal void Initialize()
            {
                for (int i = 0; i <= maxIndex; i++)
                    results[i] = CheckResult.Excluded;
            }
            /// <summary>
            /// A negative index gives Unknown and is not stored, and growth works as in Resize.
            /// Only an Unknown slot is evaluated, and only when there is a list and tokens are
            /// non-null. A result of Unknown stays Unknown and is evaluated again on the next call.
            /// </summary>
            internal CheckResult GetResult(int index, string[] tokens)
            {
                if (index < 0)
                    return CheckResult.Unknown;
                if (index > maxIndex)
                {
                    CheckResult[] resized = new CheckResult[(int)(index * 1.2) + 1];
                    Array.Copy(results, resized, maxIndex + 1);
                    results = resized;
                    maxIndex = resized.Length - 1;
                }
                if (results[index] == CheckResult.Unknown && structList != null && tokens != null)
                    results[index] = structList.SelectFromTokens(tokens);
                return results[index];
            }
            /// <summary>
            /// Shares the results array with GetResult, so whichever method fills a slot first
            /// answers for both.
            /// </summary>
            internal CheckResult GetResultByPoints(int index, string[] tokens, List<Point3d> points, double tolerance)
            {
                if (index < 0)
                    return CheckResult.Unknown;
                if (index > maxIndex)
                {
                    CheckResult[] resized = new CheckResult[(int)(index * 1.2) + 1];
                    Array.Copy(results, resized, maxIndex + 1);
                    results = resized;
                    maxIndex = resized.Length - 1;
                }
                if (results[index] == CheckResult.Unknown && structList != null && tokens != null)
                    results[index] = structList.SelectByPoints(tokens, points, tolerance);
                return results[index];
            }
        }

        /// <summary>
        /// Holds lists by id, with name lookup and GetAll from its base class. ExpandTokens,
        /// FormatIdentifiers and FormatIndexed resolve list references through it.
        /// </summary>
        internal class StructListCollection : StructureArrayAdvanced<StructList>
        {
            internal StructListCollection(StructureAnalysisModel model) : base(model) { }

            /// <summary>
            /// Returns one flag per id from 0 to Last of elements or nodes; slot 0 is never set.
            /// Other list types get a one-slot array. Ids past the end are left out.
            /// </summary>
            internal bool[] GetMembership(StructList list)
            {
                string expandedText = list.ExpandDefinition(this);
                // Expansion comes first, so the selector is built from the current text.
                list.ParseSelector();
                int count = 0;
                if (list.Type == StructListType.ELEMENT)
                    count = list.pwf.modelMain.collectionElements.Last;
                if (list.Type == StructListType.NODE)
                    count = list.pwf.modelMain.collectionNodes.Last;
                bool[] membership = new bool[count + 1];
                // Every token parses here because AreIdsNumeric has just checked them, and ids
                // above count are ignored.
                if (list.AreIdsNumeric(this))
                {
                    for (int i = 1; i <= count; i++)
                        membership[i] = false;
                    string[] tokens = StructList.SplitTokens(expandedText);
                    for (int i = 0; i <= tokens.GetUpperBound(0); i++)
                    {
                        int id = int.Parse(tokens[i]);
                        if (id <= count)
                            membership[id] = true;
                    }
                    return membership;
                }
                // The selector branch covers only elements, so nodes with non-numeric text keep
                // every flag false. MatchesElement uses matchesStructure and matchesElements as
                // last set by Refresh.
                if (list.Type == StructListType.ELEMENT)
                {
                    for (int i = 1; i <= count; i++)
                    {
                        ZenviNia.Structure.Elements.StructElem element = list.pwf.modelMain.collectionElements[i];
                        membership[i] = element != null && list.MatchesElement(element);
                    }
                }
                return membership;
            }
            /// <summary>
            /// Returns the display names of all lists of the given type, in the order GetAll
            /// returns them; duplicate names are kept.
            /// </summary>
            internal string[] GetNamesOfType(StructListType type)
            {
                List<string> names = new List<string>();
                foreach (StructList list in GetAll())
                {
                    if (list.MatchesType(type))
                        names.Add(list.GetDisplayName());
                }
                return names.ToArray();
            }
        }

        /// <summary>
        /// The prefix and integer that ParseCellReference pulls from a token. The prefix may be
        /// empty or contain digits.
        /// </summary>
        internal class CellReference
        {
            internal string prefix;
            internal int index;

            internal CellReference(string prefix, int index)
            {
                this.prefix = prefix;
                this.index = index;
            }
        }

        /// <summary>
        /// Unknown is the default value, which StructListResultCache uses for slots not yet
        /// evaluated.
        /// </summary>
        internal enum CheckResult { Unknown, Match, Excluded }
    }
}
