/*
 * Static helpers for UTF-8 conversion and for saving and loading whole text files under
 * Global.APP_Path. CreateXML replaces any existing file with the given text, and LoadXML returns a
 * file's entire contents.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class GameStateXML : MonoBehaviour
{

    public static string UTF8ByteArrayToString(byte[]  characters)
    {        
         
        // The default UTF8Encoding replaces invalid byte sequences instead of throwing.
        UTF8Encoding encoding = new UTF8Encoding();
        string constructedString = encoding.GetString(characters);
        return (constructedString);
    }

    public static Byte[]  StringToUTF8ByteArray(String pXmlString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        Byte[] byteArray = encoding.GetBytes(pXmlString);
        return byteArray;
    }


    public static string SerializeObject(object pObject, string typeName)
    {
        Type _type = Type.GetType(typeName); 
        string XmlizedString = null;
        MemoryStream memoryStream = new MemoryStream();
        return string.Empty;
    }

    public static object DeserializeObject(string pXmlizedString,string myType)
    {
        Type _type = Type.GetType(myType); 
        return null;
    }

 
    //The funciton to write data
    public static void CreateXML(string _FileName, string _data)
    {
      // Files are resolved as APP_Path + "/" + name, so the name may include subfolders relative
      // to that root.
      string _path = Global.APP_Path + "/";
      StreamWriter sw;
      FileInfo fi = new FileInfo(_path + _FileName);
      Debug.Log(_path + _FileName);
      if (!fi.Exists)
          sw = fi.CreateText();
      else
      {
          // The existing file is deleted before CreateText, so the write always starts from an
          // empty file.
          fi.Delete();
          sw = fi.CreateText();
      }
      sw.Write(_data);
      sw.Close();
      //The funciton to read data
  }
 
  public static string LoadXML (string _FileName)
  {
       string _path = Global.APP_Path + "/";
        // There is no existence check, so a missing file throws from File.OpenText.
        StreamReader xmlRead = File.OpenText(_path + _FileName);
        string _data = xmlRead.ReadToEnd();
        xmlRead.Close();
        return _data;
  }
 
}
