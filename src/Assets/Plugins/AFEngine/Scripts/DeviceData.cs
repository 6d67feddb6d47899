/*
 * Plain record of device identifier strings. os is filled from Application.platform when the
 * object is constructed, and every other field starts empty.
 */
using UnityEngine;

namespace AFEngine
{
	public class DeviceData
	{
		public string uid = string.Empty;
		public string os = Application.platform.ToString();
		public string u3d_id = string.Empty;
		public string mac = string.Empty;
		public string device_id = string.Empty;
		public string serial = string.Empty;
		public string android_id = string.Empty;
		public string imsi = string.Empty;
		public string aid = string.Empty;
	}
}
