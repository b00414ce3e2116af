#pragma warning disable 1591


internal enum ViewKind
{
	SizeAll,
	VSplit,
	Custom,
	Hand
}
