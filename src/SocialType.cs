/// <summary>The social networks SocialManager works with.</summary>
public enum SocialType
{
	FACEBOOK
}
