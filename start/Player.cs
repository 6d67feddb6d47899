using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Text.Json;
using System.Threading;
using UnityEngine;

public class Player
{
    public const float FrameTime = 1f / 30f;

    public readonly string Root;
    public string DataPath;
    public bool Quit;

    public Player(string root)
    {
        Root = root;
        DataPath = Path.Combine(root, "rundata");
    }

    public static string FindRoot([System.Runtime.CompilerServices.CallerFilePath] string source = "")
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Path.GetDirectoryName(source) })
            for (string dir = start; dir != null; dir = Path.GetDirectoryName(dir))
                if (File.Exists(Path.Combine(dir, "data", "Resources", "config.json"))) return dir;
        throw new FileNotFoundException("data/Resources/config.json");
    }

    public void Boot(int webPort = 0)
    {
        Host.DataPath = DataPath;
        Resources.DataFolder = Path.Combine(Root, "data", "Resources");
        FreshStatics();
        if (webPort == 0)
        {
            using (JsonDocument config = JsonDocument.Parse(File.ReadAllText(Path.Combine(Resources.DataFolder, "config.json"))))
                webPort = config.RootElement.GetProperty("webPort").GetInt32();
        }
        string web = "127.0.0.1:" + webPort;
        Host.HostMap["config.example"] = web;
        Host.HostMap["127.0.0.1"] = web;
        AFSDK.Settings = AFSDK.Defaults();
        AFSDK.Settings["Client_Url"] = "http://" + web + "/gateway/login";
        AFSDK.Settings["Update_Url"] = "http://" + web + "/update";

        GameObject camera = new GameObject("Main Camera");
        camera.SetActive(false);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;
        DisplayGround ground = camera.AddComponent<DisplayGround>();
        new GameObject("Pool");
        new GameObject("ShadowPool");

        GameObject game = new GameObject("Game");
        game.SetActive(false);
        GameMsgReceive gameMsg = game.AddComponent<GameMsgReceive>();
        XmlDataParse xml = game.AddComponent<XmlDataParse>();
        gameMsg._hookController = game.AddComponent<HookController>();
        game.AddComponent<VMHotkey>();
        game.AddComponent<EquipUtilHelper>();
        gameMsg._xmlDataParse = xml;
        gameMsg.GameCamera = camera.GetComponent<Camera>();
        GameObject littleMapCamera = new GameObject("littleMapCamera");
        littleMapCamera.transform.parent = game.transform;
        littleMapCamera.AddComponent<Camera>().orthographic = true;
        gameMsg.littleMapCamera = littleMapCamera;
        ground.littleMapCamera = littleMapCamera.AddComponent<LittleMapCamera>();

        GameObject recieveObject = new GameObject("AF_Recieve");
        recieveObject.SetActive(false);
        Recieve recieve = recieveObject.AddComponent<Recieve>();

        GameObject ui = new GameObject("UI");
        ui.SetActive(false);
        ui.AddComponent<AudioSource>();
        UIMsgReceive uiMsg = ui.AddComponent<UIMsgReceive>();
        GameObject uiCamera = new GameObject("Camera");
        uiCamera.transform.parent = ui.transform;
        uiCamera.AddComponent<Camera>().orthographic = true;
        uiMsg._Camera = camera.GetComponent<Camera>();
        uiMsg._UICamera = uiCamera.AddComponent<UICamera>();
        uiMsg._xmlDataParse = xml;
        uiMsg._gameMsgReceive = gameMsg;
        gameMsg.mUIMsgRec = uiMsg;
        uiMsg._DisplayGround = ground;
        uiMsg.GameCameraEffect = camera.AddComponent<CameraEffect>();
        uiMsg.GameCameraEffect.GameCamera = camera.GetComponent<Camera>();
        uiMsg.GameCameraEffect.MainPanel = ui.transform;
        GameObject gamePanel = new GameObject("GamePanel");
        gamePanel.transform.parent = ui.transform;
        gamePanel.SetActive(false);
        uiMsg._GamePanelController = gamePanel.AddComponent<GamePanelController>();
        GameObject leftTop = new GameObject("LeftTop");
        leftTop.transform.parent = gamePanel.transform;
        ground._LeftTopController = leftTop.AddComponent<LeftTopController>();
        foreach (Type part in new[] { typeof(DownController), typeof(BuffController) })
        {
            GameObject partObject = new GameObject(part.Name);
            partObject.transform.parent = gamePanel.transform;
            partObject.AddComponent(part);
        }
        uiMsg.m_Recieve = recieve;
        GameObject login = new GameObject("Login");
        login.transform.parent = ui.transform;
        ground._LoginController = login.AddComponent<LoginController>();
        uiMsg.Login = login.transform;
        GameObject windows = new GameObject("AfWindowMgr");
        windows.transform.parent = ui.transform;
        windows.AddComponent<AfWindowMgr>();
        GameObject pubHelp = new GameObject("PubHelp");
        pubHelp.transform.parent = ui.transform;
        pubHelp.AddComponent<PubHelp>();
        GameObject itemTip = new GameObject("ItemTipPanel");
        itemTip.transform.parent = ui.transform;
        itemTip.AddComponent<ItemTipPanel>();
        GameObject fbTask = new GameObject("FBTaskPanel");
        fbTask.transform.parent = ui.transform;
        fbTask.AddComponent<FBTaskPanel>();
        GameObject confirm = new GameObject("ConfirmWindow");
        confirm.transform.parent = ui.transform;
        confirm.AddComponent<ConfirmWindow>();

        camera.SetActive(true);
        game.SetActive(true);
        recieveObject.SetActive(true);
        ui.SetActive(true);
        foreach (MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            if (script.GetType().Name.EndsWith("Sound") && script.GetComponent<AudioSource>() == null) script.gameObject.AddComponent<AudioSource>();
        Host.Tick(FrameTime);
        Host.Focus(true);
    }

    static void FreshStatics()
    {
        foreach (Type type in typeof(DisplayMap).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters) continue;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            if (type.TypeInitializer == null) continue;
            DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, type, true);
            ILGenerator il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((System.Action)rerun.CreateDelegate(typeof(System.Action)))();
        }
    }

    public void Frames(float seconds)
    {
        for (float t = 0; t < seconds; t += FrameTime)
        {
            Host.Tick(FrameTime);
            Thread.Sleep((int)(FrameTime * 1000));
        }
    }

    public string Command(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "click":
                GameObject button = Find(arg);
                if (button == null) return "no object " + arg;
                UICamera.Click(button);
                break;
            case "input":
                GameObject field = Find(arg);
                UIInput input = field != null ? field.GetComponent<UIInput>() : null;
                UISlider slider = field != null ? field.GetComponent<UISlider>() : null;
                if (slider != null && words.Length > 2)
                {
                    Drag(slider, float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture));
                    break;
                }
                if (input == null) return "no input " + arg;
                UICamera.Click(field);
                input.value = words.Length > 2 ? words[2] : "";
                break;
            case "drag":
                GameObject held = Find(arg);
                string[] by = words.Length > 2 ? words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
                if (held == null || by.Length < 3) return "no object " + arg;
                Vector3 at = UICamera.currentCamera.WorldToScreenPoint(held.transform.position);
                UICamera.lastEventPosition = at;
                UICamera.Notify(held, "OnPress", true);
                UICamera.lastEventPosition = at + new Vector3(float.Parse(by[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(by[1], System.Globalization.CultureInfo.InvariantCulture), 0);
                UICamera.Notify(held, "OnDrag", Vector2.zero);
                Frames(float.Parse(by[2], System.Globalization.CultureInfo.InvariantCulture));
                UICamera.Notify(held, "OnPress", false);
                break;
            case "key":
                AFEngine.MsgDispatch.SendMsg((int)eMsgOperate.SC_ChangeHotkeyState, true);
                Input.TapKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                break;
            case "wait":
                Frames(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                return "";
            case "show":
                return Show(arg);
            case "quit":
                Quit = true;
                return "";
            default:
                return "unknown command " + words[0];
        }
        Frames(FrameTime);
        return "";
    }

    void Drag(UISlider slider, float value)
    {
        UICamera.Notify(slider.gameObject, "OnPress", true);
        float from = slider.value;
        for (int step = 1; step <= 3; step++)
        {
            slider.value = from + (value - from) * step / 3;
            Frames(FrameTime);
        }
        UICamera.Notify(slider.gameObject, "OnPress", false);
    }

    static GameObject Find(string path)
    {
        GameObject found = path == null ? null : GameObject.Find(path);
        int cut = path == null ? -1 : path.LastIndexOf('/');
        GameObject parent = found == null && cut > 0 ? GameObject.Find(path.Substring(0, cut)) : null;
        if (parent == null) return found;
        string text = path.Substring(cut + 1);
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            GameObject child = parent.transform.GetChild(i).gameObject;
            if (child.activeInHierarchy && child.GetComponentsInChildren<UILabel>().Any(label => label.text == text)) return child;
        }
        return null;
    }

    public static string Show(string path)
    {
        StringBuilder screen = new StringBuilder();
        if (path != null)
        {
            GameObject go = Find(path);
            if (go == null) return "no object " + path;
            Show(go.transform, 0, screen);
        }
        else
        {
            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
                Show(root, 0, screen);
        }
        return screen.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder screen)
    {
        if (!t.gameObject.activeInHierarchy) return;
        screen.Append(' ', depth * 2).Append(t.name);
        UILabel label = t.GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(label.text)) screen.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
        UISprite sprite = t.GetComponent<UISprite>();
        if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) screen.Append(" [").Append(sprite.spriteName).Append(']');
        screen.AppendLine();
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), depth + 1, screen);
    }
}
