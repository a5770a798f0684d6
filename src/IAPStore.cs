/// <summary>
/// The app stores the game sells through. IOS comes first: it is the store of a build with no
/// platform symbol. AMAZON is the store of the Amazon backend's items, which no build picks.
/// </summary>
public enum IAPStore
{
	IOS,
	GOOGLE_PLAY,
	AMAZON,
	WINDOWS_STORE
}
