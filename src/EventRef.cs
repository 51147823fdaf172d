/// <summary>
/// An empty class, with no members or base type declared.
/// </summary>
class EventRef {

}
