using System;

internal enum AlignmentMode
{
	Code0 = 0,

	Code1 = 1,

	Code2 = 2
}

[Flags]
internal enum AccessFlags
{
	None = 0,
	Read = 1,
	Write = 2
}

[Flags]
internal enum ItemFlags
{
	None = 0,
	Option1 = 1,
	Option2 = 2,
	Option3 = 4,
	Option4 = 8,
	Option5 = 16,
	Option6 = 32,
	Option7 = 64
}

internal enum SortMode
{
	None = 0,
	First = 1,
	Second = 2
}

internal enum OperationKind
{
	Code0 = 0,
	Code1 = 1,
	Code2 = 2,
	Code3 = 3,
	Code4 = 4,
	Code5 = 5,
	Code6 = 6,
	Code7 = 7,
	Code8 = 8,
	Code9 = 9,
	Code10 = 10,
	Code11 = 11,
	Code12 = 12
}

internal enum ResultKind
{
	Code0 = 0,
	Code1 = 1,
	Code2 = 2,
	Code3 = 3,
	Code4 = 4,
	Code5 = 5,
	Code6 = 6,
	Code7 = 7,
	Code8 = 8,
	Code9 = 9,
	Code10 = 10,
	Code11 = 11,
	Code12 = 12,
	Code13 = 13,
	Code14 = 14,
	Code15 = 15
}

internal enum LevelKind
{
	Code0 = 0,
	Code1 = 1,
	Code2 = 2,
	Code3 = 3,
	Code4 = 4,
	Code5 = 5,
	Code6 = 6,
	Code7 = 7,
	Code8 = 8,
	Code9 = 9
}

internal enum ToggleState
{
	Off = 0,
	On = 1
}

internal enum DisplayMode
{
	Code0 = 0,
	Code1 = 1,
	Code2 = 2,
	Code3 = 3
}
