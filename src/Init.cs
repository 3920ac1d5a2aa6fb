/*
 * Fills the shared Global version and platform settings when the scene loads, splitting an app
 * version "1.2.3" into 1, 2 and 3 and turning on debug logging only in the editor.
 */
using UnityEngine;
using System;

public class Init : MonoBehaviour {
    void Awake () {
		Global.MajorVer = int.Parse(Application.version.Split('.')[0]);
		Global.MinorVer = int.Parse(Application.version.Split('.')[1]);
		Global.RevisionVer = int.Parse(Application.version.Split('.')[2]);
		
		Global.DebugMode = 0;
		
		Global.ClientType = Global.CLIENT_TYPE_ANDROID;
		Global.Platform = Global.PLATFORM_ANDROID;
		
		//模拟器情况
		if(Application.isEditor){
			Global.DebugMode = 1;
		}
	}
	
}
