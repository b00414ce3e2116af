// The product hid its own strings and resources: EncodedStrings.Decode(n) and the keyed inflater in
// Inflater__.cs. Nothing here decodes them. Decode answers the number in brackets, so a message
// names which hidden string it stands for, and the Huffman tables the inflater asks for are absent.
using System;

/// <summary>Stands for the product's hidden strings: answers "[n]" and decodes nothing.</summary>
internal static class EncodedStrings
{
	/// <summary>Returns the hidden string's number in brackets, e.g. "[48351]".</summary>
	internal static string Decode(int n)
	{
		return "[" + n + "]";
	}
}

/// <summary>One code of a Huffman table, as the inflater fills it.</summary>
internal struct HuffmanCode
{
	internal int Length;
}

/// <summary>The inflater's tables; they are not shipped, so every member throws (nothing calls the inflater).</summary>
internal static class HuffmanTables
{
	internal static HuffmanTrees FixedTrees { get { throw Absent(); } }
	internal static int[] DistanceBase { get { throw Absent(); } }
	internal static int[] DistanceExtraBits { get { throw Absent(); } }
	internal static int[] CodeLengthOrder { get { throw Absent(); } }

	internal static HuffmanTrees BuildTrees(HuffmanCode[] literalCodes, HuffmanCode[] distanceCodes) { throw Absent(); }
	internal static HuffmanTreeNode BuildTree(HuffmanCode[] codes) { throw Absent(); }
	internal static HuffmanCode[] CreateCodes(int[] lengths) { throw Absent(); }
	internal static void AssignCodes(HuffmanCode[] codes) { throw Absent(); }
	internal static void GetLengthInfo(int symbol, out int baseLength, out int extraBits) { throw Absent(); }

	private static NotSupportedException Absent()
	{
		return new NotSupportedException("The keyed inflater's tables are not part of this build.");
	}
}
