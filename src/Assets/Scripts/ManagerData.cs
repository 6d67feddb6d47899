/// <summary>
/// Holds a version string and a description string in a nested struct.
/// </summary>
public class ManagerData
{
    public Data info;

    public struct Data
    {
        public string version;            //版本号
        public string description;          //描述
    }
   
}
