// Stand-in for the game's Android SDK (Java classes com.brivania.library.AFSDK and SupportClass): a settings table (the app version among them), a login (and a switch of account, which signs in again) that answers through UnitySendMessage, a billing that never reports a payment.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class AFSDK
    {
        public const string ClassName = "com.brivania.library.AFSDK";
        public const string ReceiverName = "AF_Recieve";
        public const string SupportClassName = "com.brivania.library.SupportClass";

        public static Dictionary<string, string> Settings = Defaults();

        public static Dictionary<string, string> Defaults()
        {
            return new Dictionary<string, string>
            {
                ["Client_Url"] = "http://127.0.0.1:8080/gateway/login",
                ["Update_Url"] = "http://127.0.0.1:8080/update",
                ["Sdk"] = "af",
                ["SDK_LOGIN_EXTRA"] = "",
                ["From_Id"] = "1",
                ["Channel"] = "af",
                ["LoginUid"] = "10001",
                ["Version"] = "1.0.0"
            };
        }

        public static object Call(string method, object[] args)
        {
            switch (method)
            {
                case "globalGetValue":
                    return GetValue(Arg(args, 0));
                case "globalSetValue":
                    string key = Arg(args, 0);
                    if (key != null) Settings[key] = Arg(args, 1) ?? "";
                    return null;
                case "AF_Login":
                case "AF_SwitchAccount":
                    SendLater("U3D_LoginResult", GetValue("LoginUid"));
                    return null;
                default:
                    return null;
            }
        }

        public static string GetValue(string key)
        {
            return key != null && Settings.TryGetValue(key, out string value) && value != null ? value : "";
        }

        private static string Arg(object[] args, int index)
        {
            return args.Length > index && args[index] != null ? Convert.ToString(args[index], System.Globalization.CultureInfo.InvariantCulture) : null;
        }

        private static void SendLater(string method, string param)
        {
            GameObject target = GameObject.Find(ReceiverName);
            if (target == null)
            {
                Debug.LogWarning("SendMessage: object " + ReceiverName + " not found!");
                return;
            }
            MonoBehaviour runner = target.GetComponent<MonoBehaviour>();
            if (runner != null && runner.isActiveAndEnabled) runner.StartCoroutine(Deliver(target, method, param));
            else target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
        }

        private static IEnumerator Deliver(GameObject target, string method, string param)
        {
            yield return null;
            if (target != null) target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
        }
    }
}
