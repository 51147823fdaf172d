/// <summary>
/// Internal interface with a single parameterless OnLocalizeEvent callback.
/// </summary>
internal interface LocalizeEventInterface
{
	void OnLocalizeEvent();
}
