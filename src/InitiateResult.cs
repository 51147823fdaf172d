/// <summary>
/// Connection attempt results: Success (0), then nine failure codes.
/// </summary>
public enum InitiateResult
{
	Success,
	Fail_AllowNoFriends,
	Fail_TimeOut,
	Fail,
	Fail_NotHost,
	Fail_AlreadyOnServer,
	Fail_AlreadyConnecting,
	Fail_MissmatchAppBuildID,
	Fail_WrongPassword,
	Fail_NotFriendWithHost
}
