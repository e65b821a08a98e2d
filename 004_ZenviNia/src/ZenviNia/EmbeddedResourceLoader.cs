// The program's own strings are kept encoded in a resource that is not in the source. They are
// not decoded here: each string is a marker made from its number.
namespace ZenviNia
{
	internal static class EmbeddedResourceLoader
	{
		internal static string GetResourceString(int n)
		{
			return "[string " + n + "]";
		}
	}
}
