using UnityEngine;

/// <summary>One person on a social network, the user or a friend: id, names and picture.</summary>
public class SocialUserData
{
	public string m_id;
	public string m_firstName;
	public string m_lastName;
	public Texture m_picture;
	
	public SocialUserData(string id, string firstName, string lastName, Texture picture)
	{
		m_id = id;
		m_firstName = firstName;
		m_lastName = lastName;
		m_picture = picture;
	}
	
	public string FirstName { get { return m_firstName; } }
	
	public Texture Picture { get { return m_picture; } }
	
	/// <summary>"First Last (id)".</summary>
	public string GetInfoString()
	{
		return m_firstName + " " + m_lastName + " (" + m_id + ")";
	}
}
