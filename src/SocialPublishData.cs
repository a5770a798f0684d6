/// <summary>What a wall post or a request to friends says (set in the inspector; none is an empty message).</summary>
[System.Serializable]
public class SocialPublishData
{
	public string m_message = string.Empty;
}
