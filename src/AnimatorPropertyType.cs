/// <summary>
/// Lists the four Animator parameter kinds: Bool, Float, Trigger and Int.
/// </summary>
public enum AnimatorPropertyType
{
	Bool,
	Float,
	Trigger,
	Int
}
