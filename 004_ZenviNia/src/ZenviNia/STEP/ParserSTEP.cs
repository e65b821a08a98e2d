using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ZenviNia.STEP
{
	/// <summary>Reading and writing of the values of STEP (ISO 10303-21) entity instances.</summary>
	public static partial class ParserSTEP
	{
		public static readonly NumberFormatInfo NumberFormat = CultureInfo.InvariantCulture.NumberFormat;

		/// <summary>A real always carries its decimal point, as STEP asks: 2 is written "2.".</summary>
		public static string DoubleToString(double d)
		{
			string s = d.ToString("R", NumberFormat);
			if (s.IndexOfAny(new char[] { '.', 'E', 'e' }) < 0)
				s += ".";
			return s;
		}
		/// <summary>NaN stands for an unset value, written "$".</summary>
		public static string DoubleOptionalToString(double d) { return double.IsNaN(d) ? "$" : DoubleToString(d); }
		public static string IntToString(int i) { return i.ToString(NumberFormat); }
		public static string BoolToString(bool b) { return b ? ".T." : ".F."; }
		public static string LinkToString(int stepId) { return stepId > 0 ? "#" + stepId : "$"; }
		public static string ObjToLinkString(ZenviNia.Ifc.BaseClassIfc obj) { return obj == null ? "$" : LinkToString(obj.StepId); }
		public static string ListLinksToString(IEnumerable<ZenviNia.Ifc.BaseClassIfc> objs) { return "(" + string.Join(",", objs.Select(x => ObjToLinkString(x))) + ")"; }
		/// <summary>A string between quotes; an empty one is "$".</summary>
		public static string StringOptional(string s) { return string.IsNullOrEmpty(s) ? "$" : "'" + Encode(s) + "'"; }

		/// <summary>Doubles quotes and backslashes and writes characters outside printable ASCII as \X2\hhhh\X0\.</summary>
		public static string Encode(string s)
		{
			if (string.IsNullOrEmpty(s))
				return "";
			StringBuilder sb = new StringBuilder();
			foreach (char c in s)
			{
				if (c == '\'')
					sb.Append("''");
				else if (c == '\\')
					sb.Append("\\\\");
				else if (c < 32 || c > 126)
					sb.Append("\\X2\\" + ((int)c).ToString("X4") + "\\X0\\");
				else
					sb.Append(c);
			}
			return sb.ToString();
		}
		/// <summary>Undoes Encode.</summary>
		public static string Decode(string s)
		{
			if (string.IsNullOrEmpty(s))
				return "";
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\'' && i + 1 < s.Length && s[i + 1] == '\'')
					i++;
				else if (s[i] == '\\' && i + 1 < s.Length && s[i + 1] == '\\')
					i++;
				else if (string.CompareOrdinal(s, i, "\\X2\\", 0, 4) == 0)
				{
					int end = s.IndexOf("\\X0\\", i + 4);
					for (int j = i + 4; j + 4 <= end; j += 4)
						sb.Append((char)int.Parse(s.Substring(j, 4), NumberStyles.HexNumber));
					i = end + 3;
					continue;
				}
				sb.Append(s[i]);
			}
			return sb.ToString();
		}

		/// <summary>The next field of an attribute list from pos, which is left past its comma; nested lists and strings stay whole.</summary>
		public static string StripField(string s, ref int pos, int len)
		{
			while (pos < len && char.IsWhiteSpace(s[pos]))
				pos++;
			int start = pos, depth = 0;
			bool quoted = false;
			for (; pos < len; pos++)
			{
				char c = s[pos];
				if (quoted)
				{
					if (c == '\'')
					{
						if (pos + 1 < len && s[pos + 1] == '\'')
							pos++;
						else
							quoted = false;
					}
				}
				else if (c == '\'')
					quoted = true;
				else if (c == '(')
					depth++;
				else if (c == ')')
				{
					if (depth == 0)
						break;
					depth--;
				}
				else if (c == ',' && depth == 0)
					break;
			}
			string field = s.Substring(start, pos - start).Trim();
			if (pos < len)
				pos++;
			return field;
		}
		/// <summary>Passes over the next count fields.</summary>
		public static void SkipFields(string s, ref int pos, int len, int count)
		{
			for (int i = 0; i < count; i++)
				StripField(s, ref pos, len);
		}
		/// <summary>A link "#12" as 12; "$" or "*" as 0.</summary>
		public static int StripLink(string s, ref int pos, int len) { return ParseLink(StripField(s, ref pos, len)); }
		public static int ParseLink(string field) { return field.StartsWith("#") ? int.Parse(field.Substring(1), NumberFormat) : 0; }
		/// <summary>A real; "$" as NaN.</summary>
		public static double StripDouble(string s, ref int pos, int len) { return ParseDouble(StripField(s, ref pos, len)); }
		public static double ParseDouble(string field) { return field == "$" || field == "*" ? double.NaN : double.Parse(field, NumberFormat); }
		public static int StripInt(string s, ref int pos, int len)
		{
			string field = StripField(s, ref pos, len);
			return field == "$" || field == "*" ? 0 : int.Parse(field, NumberFormat);
		}
		public static bool StripBool(string s, ref int pos, int len) { return StripField(s, ref pos, len) == ".T."; }
		/// <summary>The text between the quotes of a string field, still encoded; "" for "$".</summary>
		public static string StripString(string s, ref int pos, int len)
		{
			string field = StripField(s, ref pos, len);
			return field.Length >= 2 && field[0] == '\'' ? field.Substring(1, field.Length - 2) : "";
		}
		/// <summary>An enumeration ".NAME." as NAME.</summary>
		public static string StripEnum(string s, ref int pos, int len) { return StripField(s, ref pos, len).Replace(".", ""); }
		/// <summary>The links of a list "(#1,#2)".</summary>
		public static List<int> StripListLink(string s, ref int pos, int len)
		{
			string field = StripField(s, ref pos, len);
			if (!field.StartsWith("("))
				return new List<int>();
			return SplitLineFields(field.Substring(1, field.Length - 2)).ConvertAll(x => ParseLink(x));
		}
		/// <summary>The fields of an attribute list without its brackets.</summary>
		public static List<string> SplitLineFields(string s)
		{
			List<string> fields = new List<string>();
			int pos = 0, len = s.Length;
			while (pos < len)
				fields.Add(StripField(s, ref pos, len));
			return fields;
		}
	}
}
