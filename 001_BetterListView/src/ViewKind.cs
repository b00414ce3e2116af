#pragma warning disable 1591


internal enum ViewKind
{
	Code0,
	Code1,
	Code2,
	Code3
}
