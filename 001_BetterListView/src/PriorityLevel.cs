internal enum PriorityLevel
{
	Code0,
	Code1,
	Code2
}
