/*
 * Holds two static tables that every instance shares. I_Color is filled in Start with hex strings
 * keyed by tooltip tags. CoordinateDate maps integer keys to 2D points read from an EquipInside
 * data file. LoadEquipInside starts NetLoadEquipInside, which compares a server version number
 * with a cached one and then parses either the downloaded file or the cached copy into
 * CoordinateDate. After a successful download, both the data and its version are written to the
 * cache, so later runs can skip the download.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
public class coordinate : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Indexer assignment overwrites existing keys, so a second Start on another instance
		// replaces the values instead of throwing.
		I_Color["i_name"] = "fedc33";
		I_Color["i_name_upgrade_lv"] = "ffffff";
		I_Color["i_weight"] = "ffffff";
		I_Color["i_flag"] = "ccbb77";
		I_Color["i_sell_price"] = "dc9855";
		I_Color["i_desp"] = "ffff00";
		I_Color["i_need_ok"] = "00ff00";
		I_Color["i_need_fail"] = "ff0000";
		I_Color["i_duration"] = "ffffff";
		I_Color["i_domain_base"] = "87ba55";
		I_Color["i_value_base"] = "ffffff";
		I_Color["i_validate"] = "ffffff";
		I_Color["i_upgrade_star"] = "ffff00";
		I_Color["i_value_add"] = "3386b9";
		I_Color["i_domain_adv"] = "ed6655";
		I_Color["i_value_jiping"] = "3386b9";
		I_Color["i_value_upgrade"] = "87ba55";
		I_Color["i_title_upgrade"] = "ccbb77";
		I_Color["i_title_jiping"] = "ccbb77";
		I_Color["i_title_plus_succ"] = "ffff00";
		I_Color["i_title_plus_fail"] = "aaaaaa";
		I_Color["i_value_plus_succ"] = "ffffff";
		I_Color["i_value_plus_fail"] = "aaaaaa";
		I_Color["i_domain_plus_succ"] = "ffff00";
		I_Color["i_domain_plus_fail"] = "aaaaaa";
		
		I_Color["i_invalidate"] = "ffffff";
		I_Color["i_power"] = "ff9900";
	}
	
	public static Dictionary<int, Vector2> CoordinateDate = new Dictionary<int, Vector2>();
	public static Dictionary<string,string> I_Color = new Dictionary<string, string>();
		
	public void LoadEquipInside()
	{
		// Any entry counts as loaded. If the cache read failed, the table stays empty and a later
		// call tries again.
		if(CoordinateDate.Count>0)
		{
			return;
		}
		// Stopping by name first keeps this component from running two loads at once.
		StopCoroutine("NetLoadEquipInside");
        StartCoroutine("NetLoadEquipInside");
	}
	
	IEnumerator NetLoadEquipInside()
	{
		WWW GetNetVer = new WWW("http://"+Global.GetBestIP()+"/asset/csby/data/xml/EquipInside/EquipInsideVer.txt");
		yield return GetNetVer;
		
		// Server data is used when there is no cached version file, when it cannot be read, or
		// when the server number is greater. Empty or non-numeric text counts as 0, so server "5"
		// against cache "4" downloads, and "4" against "4" uses the cache.
		bool loadNetData = false;
		if(File.Exists(Global.APP_Path+"/cache/xml/EquipInside/EquipInsideVer.txt"))
		{
			WWW GetLocalVer = new WWW("file://"+Global.APP_Path+"/cache/xml/EquipInside/EquipInsideVer.txt");
			yield return GetLocalVer;
			if(GetLocalVer.error != null)
			{
				loadNetData=true;
			}
			else
			{
				try {
					int netVer = 0 ;
					int localVer = 0 ;
					if(Encoding.UTF8.GetString(GetNetVer.bytes,0,GetNetVer.bytes.Length)!=string.Empty)
					{
						int.TryParse(Encoding.UTF8.GetString(GetNetVer.bytes,0,GetNetVer.bytes.Length), out netVer);
					}
					if(Encoding.UTF8.GetString(GetLocalVer.bytes,0,GetLocalVer.bytes.Length)!=string.Empty)
					{
						int.TryParse(Encoding.UTF8.GetString(GetLocalVer.bytes,0,GetLocalVer.bytes.Length), out localVer);
					}
					
					if(netVer>localVer)
					{
						loadNetData=true;
					}
				} catch (Exception) {
					loadNetData=true;
				}
			}
		}
		else
		{
			loadNetData=true;
		}
		
		if(loadNetData)
		{
			 WWW www = new WWW("http://"+Global.GetBestIP()+"/asset/csby/data/xml/EquipInside/EquipInside.txt");
			 yield return www;
			if (www.error != null)
	        {
				// A failed download starts a new attempt after 5 seconds, with no limit on the
				// number of attempts.
				yield return new WaitForSeconds(5.0f);
				StartCoroutine("NetLoadEquipInside");
	        }
			else
			{
				string data = www.text;
	            // Entries have the form "key#x#y" and are separated by ';'. For example,
	            // "3#120#45" sets CoordinateDate[3] to (120, 45), and a field that fails to parse
	            // becomes 0.
	            string[] _arr = data.Split(new char[]{';'},StringSplitOptions.RemoveEmptyEntries);
	            int key = 0, _x = 0,_y = 0;
	            // Walking from the last entry back means a repeated key is written last from its
	            // earliest entry, so that entry wins.
	            for (int i = _arr.Length-1; i >= 0; i--)
	            {//一行一行读取
	                string[] _str = _arr[i].Split(new char[]{'#'},StringSplitOptions.RemoveEmptyEntries);
	                int.TryParse(_str[0],out key);
	                int.TryParse(_str[1],out _x);
					int.TryParse(_str[2],out _y);
					CoordinateDate[key] = new Vector2(_x,_y);
	            }
				// The version is written only after the data has been parsed, so a failed download
				// leaves the old cached version for the next comparison.
				Global.WriteBytes(Global.APP_Path+"/cache/xml/EquipInside/EquipInsideVer.txt",GetNetVer.bytes);
				Global.WriteBytes(Global.APP_Path+"/cache/xml/EquipInside/EquipInside.txt",www.bytes);
			}
		}
		else
		{
			 WWW www = new WWW("file://"+Global.APP_Path+"/cache/xml/EquipInside/EquipInside.txt");
			 yield return www;
			if (www.error == null)
			{
				string data = www.text;
	            string[] _arr = data.Split(new char[]{';'},StringSplitOptions.RemoveEmptyEntries);
	            int key = 0, _x = 0,_y = 0;
	            for (int i = _arr.Length-1; i >= 0; i--)
	            {//一行一行读取
	                string[] _str = _arr[i].Split(new char[]{'#'},StringSplitOptions.RemoveEmptyEntries);
	                int.TryParse(_str[0],out key);
	                int.TryParse(_str[1],out _x);
					int.TryParse(_str[2],out _y);
					CoordinateDate[key] = new Vector2(_x,_y);
	            }
			}
		}
	}
}
