/*
 * Static fields carry the chosen game, page number and intro image names between scenes.
 */
using EduUtils.Common;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadHelper
{
	public static int pageNumber = -1;
	public static string _leftImage;
	public static string _rightImage;
	
	public static string selectedGameName = "";
};
