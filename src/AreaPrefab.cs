using UnityEngine;

/// <summary>
/// Holds a background texture and sound assigned in the inspector; the Start and Update bodies do
/// nothing.
/// </summary>
public class AreaPrefab : MonoBehaviour {

	public Texture2D m_texBG;
	public AudioClip m_sndBG;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
