/*
 * Holds an IPv4 address and a port, plus a delay value Cost that starts at the largest long. The
 * setters ignore invalid input and keep the previous value, which is null or 0 right after
 * construction. isValid shows whether both values were accepted.
 */
using System;
using System.Text.RegularExpressions;

public class IpAddr
{
    public IpAddr(string ip, int port)
    {
        setIp(ip);
        setPort(port);
        Cost = Int64.MaxValue;
    }

    private string mIp;
    private int mPort;

    public long Cost { get; set; }  // 延迟

    private void setIp(string ip)
    {
        if (IpAddr.IsIpValid(ip))
        {
            mIp = ip;
        }
    }

    private void setPort(int port)
    {
        if (IpAddr.IsPortValid(port))
        {
            mPort = port;
        }
    }

    public static bool IsIpValid(string ip)
    {
        if (ip == null)
        {
            return false;
        }
        return Regex.IsMatch(ip, "^((2[0-4]\\d|25[0-5]|[01]?\\d\\d?)\\.){3}(2[0-4]\\d|25[0-5]|[01]?\\d\\d?)$");
    }

    public static bool IsPortValid(int port)
    {
        // Port 0 is rejected, so only 1 to 65535 is accepted.
        return (0 < port && port <= 65535);
    }

    public string Ip
    {
        set { setIp(value); }
        get { return mIp; }
    }

    public int Port
    {
        set { setPort(value); }
        get { return mPort; }
    }

    public bool isValid()
    {
        return (IpAddr.IsIpValid(mIp) && IpAddr.IsPortValid(mPort));
    }

    public override string ToString()
    {
        return mIp + ":" + mPort;
    }
}
