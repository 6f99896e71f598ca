/*
 * Unity component holding a folder name and placement points for building an atlas.
 */
using UnityEngine;

public class AutoChanger : MonoBehaviour 
{
	private Vector2[] imagePlacePoints;
	public string folderName;

	public void BuildAtlas()
	{
	}
}
