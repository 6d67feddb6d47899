/// <summary>
/// A window message that names a menu, an optional submenu and a parameter of any type. Only the
/// four-argument constructor creates a FullShieldOption and stores the file name in it. Every other
/// constructor leaves option null, so readers must check it before use.
/// </summary>
public class FullShieldWindowMsg
{
    public string menu;
    public string submenu;
    public object param;
    public FullShieldOption option;

    public FullShieldWindowMsg()
    {
    }
    public FullShieldWindowMsg(string menu) : this(menu, null, null)
    {
    }
    public FullShieldWindowMsg(string menu, string submenu, object param)
    {
        this.menu = menu;
        this.submenu = submenu;
        this.param = param;
    }
    public FullShieldWindowMsg(string menu, string submeun, object param, string fileName)
    {
        this.menu = menu;
        this.submenu = submeun;
        this.param = param;
        option = new FullShieldOption();
        option.jsonFileName = fileName;
    }
}
