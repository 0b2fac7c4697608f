/*
 * An inspector-editable record of a fake social player: Unity serializes the private fields and
 * the properties expose them read-only.
 */
using System;
using UnityEngine;

[Serializable]
public struct FakeSocialPlayerData
{
    [SerializeField]
    string m_faceBookID;
    [SerializeField]
    Texture2D m_profileImage;
    [SerializeField]
    string m_name;
    [SerializeField]
    int m_score;
    [SerializeField]
    int m_highestLevelCompleted;

	#region prop
	public string FacebookID
	{
		get { return m_faceBookID; }
	}

	public Texture2D ProfileImage
	{
		get { return m_profileImage; }
	}
				
	public string Name
	{
		get { return m_name; }
	}
				
	public int Score
	{
		get { return m_score; }
	}
				
	public int HighestLevelCompleted
	{
		get { return m_highestLevelCompleted; }
	}
	#endregion
}
