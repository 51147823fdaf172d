// The value indexes SkyManager's reflection resolution table (0, 8, 16, 32).
public enum ReflectionType
{
	Resolution0,
	Resolution8,
	Resolution16,
	Resolution32,
	Simple_NoRefresh = Resolution0
}
