#pragma warning disable 1591

using System;

[Flags]
internal enum ShapeFlags
{
	None = 0,
	Option1 = 1,
	Option2 = 2,
	Option3 = 4,
}
